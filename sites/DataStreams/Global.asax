<%@ Application Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Global" %>

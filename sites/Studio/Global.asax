<%@ Application Language="C#" Inherits="SelleZo.Sequence.Studio.Global" %>

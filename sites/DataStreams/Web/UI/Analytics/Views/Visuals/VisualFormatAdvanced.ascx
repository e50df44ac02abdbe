<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualFormatAdvanced, SelleZo.Sequence.DataStreams.Design" %>

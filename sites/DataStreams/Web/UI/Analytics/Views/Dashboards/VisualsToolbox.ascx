<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.VisualsToolbox, SelleZo.Sequence.DataStreams.Design" %>

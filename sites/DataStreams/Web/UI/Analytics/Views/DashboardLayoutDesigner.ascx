<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.DashboardLayoutDesigner, SelleZo.Sequence.DataStreams.Design" %>

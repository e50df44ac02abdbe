<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.DashboardPreviewControl, SelleZo.Sequence.DataStreams.Design" %>

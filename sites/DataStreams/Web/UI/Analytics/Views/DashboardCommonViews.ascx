<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.DashboardCommonViews, SelleZo.Sequence.DataStreams.Design" %>

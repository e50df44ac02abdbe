<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardToolbox, SelleZo.Sequence.Analytics.Design" %>

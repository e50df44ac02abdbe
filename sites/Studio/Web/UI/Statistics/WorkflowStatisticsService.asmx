<%@ WebService Language="C#" Class="SelleZo.Sequence.Design.Web.UI.Statistics.WorkflowStatisticsService, SelleZo.Sequence.Design" %>

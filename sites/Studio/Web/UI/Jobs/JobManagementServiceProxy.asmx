<%@ WebService Language="C#" Class="SelleZo.Sequence.Jobs.Design.Web.UI.JobManagementServiceProxy, SelleZo.Sequence.Jobs.Design" %>

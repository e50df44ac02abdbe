<%@ Page Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardSuiteKPI, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DashboardSuiteKPIEditor" Src="~/Web/UI/Analytics/Views/Dashboards/DashboardSuiteKPIEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DashboardSuiteKPIEditorPage" runat="server"><ContentTemplate><uc:DashboardSuiteKPIEditor ID="DashboardSuiteKPIEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:PlaceHolder ID="WizardContent" runat="server" />
</form>
</body>
</html>

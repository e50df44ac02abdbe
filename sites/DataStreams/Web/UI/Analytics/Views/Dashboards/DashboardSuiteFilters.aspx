<%@ Page Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardSuiteFilters, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="uc" TagName="DashboardSuiteFiltersEditor" Src="~/Web/UI/Analytics/Views/Dashboards/DashboardSuiteFiltersEditor.ascx" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DashboardSuiteFiltersEditorPage" runat="server"><ContentTemplate><uc:DashboardSuiteFiltersEditor ID="DashboardSuiteFiltersEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress" runat="server" />
</form>
</body>
</html>

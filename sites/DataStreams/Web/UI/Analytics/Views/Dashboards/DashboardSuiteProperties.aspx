<%@ Page Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardSuiteProperties, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DashboardSuitePropertiesEditor" Src="~/Web/UI/Analytics/Views/Dashboards/DashboardSuitePropertiesEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DashboardSuitePropertiesEditorPage" runat="server"><ContentTemplate><uc:DashboardSuitePropertiesEditor ID="DashboardSuitePropertiesEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:PlaceHolder ID="WizardContent" runat="server" />
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardSuiteKPIList, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DashboardSuiteKPIListEditorPage" runat="server" />
</sd:WizardForm>
<asp:PlaceHolder ID="WizardContent" runat="server" />
</form>
</body>
</html>

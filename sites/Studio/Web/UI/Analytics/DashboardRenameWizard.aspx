<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardRenameWizard, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DashboardRenameForm" Src="~/Web/UI/Analytics/DashboardRenameForm.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="RenameWizard" runat="server" OnOkButtonClick="OnOkButtonClick">
<sd:WizardTemplatedPage ID="RenamePage" runat="server"><ContentTemplate><uc:DashboardRenameForm ID="RenameForm" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="OkButton" runat="server" ButtonType="Ok" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

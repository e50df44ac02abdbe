<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardDeleteWizard, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="DeleteDashboardWizardForm" runat="server" OnFinishButtonClick="OnFinishButtonClick">
<sd:WizardTemplatedPage ID="DeletePage" runat="server"><ContentTemplate><asp:Label ID="DashboardDeleteTitle" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="FinishButton" runat="server" ButtonType="Finish" Text="Delete" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

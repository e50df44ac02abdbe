<%@ Page Language="C#" Inherits="SelleZo.Sequence.AppStudio.Diagrams.LinkPropertiesWizard, SelleZo.Sequence.AppStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="LinkPropertiesDetails" Src="~/Web/UI/AppStudio/Diagrams/LinkPropertiesDetails.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="LinkPropertiesPage" runat="server"><ContentTemplate><uc:LinkPropertiesDetails ID="linkPropertiesDetails" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="Update" ButtonType="Update" runat="server" OnClick="Update_Click" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

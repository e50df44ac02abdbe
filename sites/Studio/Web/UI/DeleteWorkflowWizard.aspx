<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.DeleteWorkflowWizard, SelleZo.Sequence.AppStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><sd:WizardButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" /><sd:WizardButton ID="btnCancel" runat="server" /><asp:RadioButton ID="rdDelete2" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>

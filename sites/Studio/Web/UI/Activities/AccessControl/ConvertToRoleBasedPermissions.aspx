<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.AccessControl.ConvertToRoleBasedPermissions, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ConvertPage" runat="server"><ContentTemplate><asp:Button ID="BtnConvert" Text="Convert" OnClick="OnBtnConvertClick" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="ConvertConfirmationPage" runat="server"><ContentTemplate><asp:Panel ID="PnlErrorMessage" Visible="false" runat="server" /><asp:Panel ID="PnlSuccesMessage" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="UpdatePanel" runat="server" />
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPickerDefinitionWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RecipientPickerListGrid" Src="~/Web/UI/Messaging/RecipientPickerListGrid.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="RecipinetPickerDefinitionWizard" runat="server">
<sd:WizardTemplatedPage ID="MainPage" runat="server"><ContentTemplate><uc:RecipientPickerListGrid ID="RecipientPickerListGrid" runat="server" /><asp:Button ID="SaveButton" Text="Save" OnClick="OnSaveButtonClick" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

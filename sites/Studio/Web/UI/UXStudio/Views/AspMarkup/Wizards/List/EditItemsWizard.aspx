<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.List.EditItemsWizard, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ItemsGrid" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/List/ItemsGrid.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<sd:WizardForm ID="ChoicesWizard" runat="server">
<sd:WizardTemplatedPage ID="ItemsPage" runat="server"><ContentTemplate><uc:ItemsGrid ID="ItemsGrid" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="FinishButton" ButtonType="Finish" runat="server" OnClick="FinishButton_Click" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

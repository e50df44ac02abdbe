<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.GridWizard, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="GridEditor" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/GridEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WizardTemplatedPage" runat="server"><ContentTemplate><uc:GridEditor ID="gridEditor" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="btnFinish" ButtonType="Finish" runat="server" OnClick="btnFinish_Click" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
</form>
</body>
</html>

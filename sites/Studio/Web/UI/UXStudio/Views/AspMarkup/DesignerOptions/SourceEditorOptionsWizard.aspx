<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.DesignerOptions.SourceEditorOptionsWizard, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SourceEditorOptions" Src="~/Web/UI/UXStudio/Views/AspMarkup/DesignerOptions/SourceEditorOptions.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="SourceEditorWizard" runat="server" OnFinishButtonClick="OnFinishButtonClick">
<sd:WizardTemplatedPage ID="CustomSettingsPage" runat="server"><ContentTemplate><uc:SourceEditorOptions ID="SourceEditorOptions" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="Finish" ButtonType="Finish" runat="server" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

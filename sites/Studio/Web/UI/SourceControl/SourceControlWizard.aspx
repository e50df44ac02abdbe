<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.SourceControl.SourceControlWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SourceControlEditor" Src="~/Web/UI/SourceControl/SourceControlEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SourceControlPage" runat="server"><ContentTemplate><uc:SourceControlEditor ID="SourceControlEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
</form>
</body>
</html>

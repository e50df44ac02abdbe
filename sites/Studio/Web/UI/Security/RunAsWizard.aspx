<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.RunAsWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RunAsEditor" Src="~/Web/UI/Security/RunAsEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="RunAsPage" runat="server"><ContentTemplate><uc:RunAsEditor ID="RunAsEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

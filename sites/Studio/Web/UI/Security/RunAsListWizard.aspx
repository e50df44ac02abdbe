<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.RunAsListWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RunAsList" Src="~/Web/UI/Security/RunAsList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="RunAsPage" runat="server"><ContentTemplate><uc:RunAsList ID="RunAsList" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

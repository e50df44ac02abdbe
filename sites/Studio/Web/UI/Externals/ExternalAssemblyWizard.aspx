<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Externals.ExternalAssemblyWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ExternalAssemblyEditor" Src="~/Web/UI/Externals/ExternalAssemblyEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="CreateNewExternalAssemblyPage" runat="server"><ContentTemplate><uc:ExternalAssemblyEditor ID="ExternalAssemblyEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.SqlFunctionDefinitionWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="sqlFunctionDefinitionWizard" runat="server"><ContentTemplate><sd:GridView ID="parametersGrid" runat="server" /><asp:Label ID="functionName" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

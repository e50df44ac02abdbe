<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.CreateDataStreamPackage, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="wizardTemplatedPage" runat="server" />
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
</form>
</body>
</html>

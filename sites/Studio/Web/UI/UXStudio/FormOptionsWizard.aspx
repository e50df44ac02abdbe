<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.FormOptionsWizard, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="FormDesignOptionsPage" runat="server" />
</sd:WizardForm>
</form>
</body>
</html>

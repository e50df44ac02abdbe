<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Web.Services.WsListenerWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WebServiceListenerPage" runat="server" />
</sd:WizardForm>
</form>
</body>
</html>

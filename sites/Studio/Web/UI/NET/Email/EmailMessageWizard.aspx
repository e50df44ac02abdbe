<%@ Page Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.EmailMessageWizard, SelleZo.Sequence.Net.Email.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="em" Namespace="SelleZo.Sequence.Net.Email.Design.Web.UI" Assembly="SelleZo.Sequence.Net.Email.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="EmailEditorPage" runat="server"><ContentTemplate><em:EmailEditor ID="EmailEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

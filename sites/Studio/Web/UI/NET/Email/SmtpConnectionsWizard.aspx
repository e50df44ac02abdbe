<%@ Page Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.SmtpConnectionsWizard, SelleZo.Sequence.Net.Email.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SmtpConnectionsList" Src="~/Web/UI/Net/Email/SmtpConnectionsList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SPConnectionPage" runat="server"><ContentTemplate><uc:SmtpConnectionsList ID="SmtpConnectionsList" runat="server" /><asp:Button ID="Ok" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

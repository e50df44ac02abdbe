<%@ Page Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.SmtpConnectionWizard, SelleZo.Sequence.Net.Email.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SmtpConnectionEditor" Src="~/Web/UI/Net/Email/SmtpConnectionEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SPConnectionPage" runat="server"><ContentTemplate><uc:SmtpConnectionEditor ID="SmtpConnectionEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>

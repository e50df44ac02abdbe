<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Web.Services.WsConsumerWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WsConsumerDisco" Src="~/Web/UI/Web/Services/WsConsumerDisco.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WebServiceConsumerPage" runat="server"><ContentTemplate><asp:Button ID="Ok" runat="server" /><uc:WsConsumerDisco ID="WsConsumerDisco" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

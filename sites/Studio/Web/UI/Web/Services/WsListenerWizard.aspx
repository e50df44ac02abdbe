<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Web.Services.WsListenerWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WsListenerEditor" Src="~/Web/UI/Web/Services/WsListenerEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WebServiceListenerPage" runat="server"><ContentTemplate><uc:WsListenerEditor ID="WsListenerEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Web.Services.WsConsumersWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WsConsumersList" Src="~/Web/UI/Web/Services/WsConsumersList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WsConsumersPage" runat="server"><ContentTemplate><uc:WsConsumersList ID="WsConsumersList" runat="server" /><asp:Button ID="Ok" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

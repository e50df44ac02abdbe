<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.WcfConsumersWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WcfConsumersList" Src="~/Web/UI/ServiceModel/WcfConsumersList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WcfConsumersPage" runat="server"><ContentTemplate><uc:WcfConsumersList ID="WcfConsumersList" runat="server" /><asp:Button ID="Ok" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

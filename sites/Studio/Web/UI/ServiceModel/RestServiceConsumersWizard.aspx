<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.RestServiceConsumersWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RestConsumersList" Src="~/Web/UI/ServiceModel/RestConsumersList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WcfConsumersPage" runat="server"><ContentTemplate><uc:RestConsumersList ID="RestConsumersList" runat="server" /><asp:Button ID="Ok" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="ValidationSummary1" runat="server" />
</form>
</body>
</html>

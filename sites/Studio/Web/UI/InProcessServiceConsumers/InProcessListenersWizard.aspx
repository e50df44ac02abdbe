<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers.InProcessListenersWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="InProcessConsumersList" Src="~/Web/UI/InProcessServiceConsumers/InProcessConsumersList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="InProcessConsumersPage" runat="server"><ContentTemplate><uc:InProcessConsumersList ID="InProcessConsumersList" runat="server" /><asp:Button ID="Ok" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers.InProcessConsumerWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="InProcessConsumerEditor" Src="~/Web/UI/InProcessServiceConsumers/InProcessConsumerEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="InProcessConsumerPage" runat="server"><ContentTemplate><uc:InProcessConsumerEditor ID="InProcessConsumerEditor" runat="server" /><asp:Button ID="Ok" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>

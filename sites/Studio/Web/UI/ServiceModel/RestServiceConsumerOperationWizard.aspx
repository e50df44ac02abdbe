<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.RestServiceConsumerOperationWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RestServiceConsumerOperationEditor" Src="~/Web/UI/ServiceModel/RestServiceConsumerOperationEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="OperationPage" runat="server"><ContentTemplate><uc:RestServiceConsumerOperationEditor ID="OperationEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

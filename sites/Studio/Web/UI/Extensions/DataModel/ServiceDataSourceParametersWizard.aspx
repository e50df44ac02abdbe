<%@ Page Language="C#" EnableEventValidation="false" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.ServiceDataSourceParametersWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ServiceDataSourceParametersEditor" Src="~/Web/UI/Extensions/DataModel/ServiceDataSourceParametersEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ServiceQueryParametersPage" runat="server"><ContentTemplate><uc:ServiceDataSourceParametersEditor ID="ParametersEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="ValidationSummary" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>

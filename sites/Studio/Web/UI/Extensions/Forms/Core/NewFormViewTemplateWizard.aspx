<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core.NewFormViewTemplateWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="NewFormViewTemplate" Src="~/Web/UI/Extensions/Forms/Core/NewFormViewTemplate.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ItemsPage" runat="server"><ContentTemplate><uc:NewFormViewTemplate ID="NewFormViewTemplate" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>

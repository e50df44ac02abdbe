<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.WorkflowElementExtensionWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:PlaceHolder ID="WizardContent" runat="server" />
</form>
</body>
</html>

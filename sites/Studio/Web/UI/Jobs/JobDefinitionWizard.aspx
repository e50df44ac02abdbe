<%@ Page Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobDefinitionWizard, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:PlaceHolder ID="WizardContent" runat="server" />
<sd:ValidationSummary ID="ValidationSummary" runat="server" />
</form>
</body>
</html>

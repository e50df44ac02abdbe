<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Oca.OneClickActionWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="uc" TagName="OneClickActionDetails" Src="~/Web/UI/Extensions/Activities/Oca/OneClickActionDetails.ascx" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="oneClickActionWizard" runat="server"><ContentTemplate><uc:OneClickActionDetails ID="oneClickActionDetails" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

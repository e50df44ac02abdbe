<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Common.FormTabsWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="FormTabsDetails" Src="~/Web/UI/Extensions/Activities/Common/FormTabsDetails.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="FormTabsPage" runat="server"><ContentTemplate><uc:FormTabsDetails ID="FormTabsDetailsControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

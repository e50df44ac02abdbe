<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Solutions.CreateNewSolutionWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="CreateNewSolution" Src="~/Web/UI/Solutions/CreateNewSolution.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:CreateNewSolution ID="CreateNewSolution" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="updatePanel" runat="server" />
</form>
</body>
</html>

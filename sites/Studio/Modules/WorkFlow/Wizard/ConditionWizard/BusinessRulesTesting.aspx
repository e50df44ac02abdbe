<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard.BusinessRulesTesting, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="BusinessRulesTestingPage" runat="server"><ContentTemplate><asp:Label ID="lblListTitle" runat="server" /><sd:GridView ID="gridConditionList" runat="server" AutoGenerateColumns="false" OnRowDataBound="gridConditionList_RowDataBound"><Columns><asp:TemplateField /><asp:TemplateField /></Columns></sd:GridView></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

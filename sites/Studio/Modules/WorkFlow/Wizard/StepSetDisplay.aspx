<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.StepSetDisplay, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="expressi10" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DisplayFieldsPage" runat="server"><ContentTemplate><expressi10:ExpressionTreeView ID="WfExpTreeView" runat="server" OnPopulating="OnWfExpTreeViewPopulating" OnRetrieveRuntime="OnWfExpTreeViewRetrieveRuntime" /><sd:WizardButton ID="AddButton" runat="server" /><sd:WizardButton ID="ModifyButton" runat="server" /><sd:WizardButton ID="RemoveButton" runat="server" OnClick="RemoveButton_Click" /><asp:TextBox ID="DisplayFieldTextBox" runat="server" /><asp:TextBox ID="DisplayFieldNameTextBox" runat="server" /><sd:WizardButton ID="FinishButton" runat="server" ButtonType="Finish" OnClick="FinishButton_Click" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

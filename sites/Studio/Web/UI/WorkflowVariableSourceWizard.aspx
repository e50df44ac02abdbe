<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.WorkflowVariableSourceWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server"><ContentTemplate>
<expressi9:ExpressionTreeView ID="WfExpTreeView" runat="server" OnPopulating="OnWfExpTreeViewPopulating" OnRetrieveRuntime="OnWfExpTreeViewRetrieveRuntime" /><sd:WizardButton ID="ModifyButton" runat="server" /><sd:WizardButton ID="RemoveButton" runat="server" /><sd:WizardButton ID="AddButton" runat="server" /><asp:TextBox ID="txtExpression" runat="server" /><asp:Button ID="btnRemove" runat="server" Text="Remove" /><sd:WizardButton ID="FinishButton" runat="server" ButtonType="Finish" OnClick="FinishButton_Click" /><sd:WizardButton ID="CancelButton" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>

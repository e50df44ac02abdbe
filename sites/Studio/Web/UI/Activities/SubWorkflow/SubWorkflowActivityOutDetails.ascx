<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SubWorkflow.SubWorkflowActivityOutDetails, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<asp:GridView ID="TransformationGridView" OnRowDataBound="OnTransformationGridViewRowDataBound" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="SourceTextBox" runat="server" /><asp:TextBox ID="TargetTextBox" runat="server" /><asp:Button ID="SourceExpressionButton" runat="server" /><asp:RequiredFieldValidator ID="SourceValidator" ControlToValidate="SourceTextBox" runat="server" /><asp:RequiredFieldValidator ID="TargetValidator" ControlToValidate="TargetTextBox" runat="server" /><asp:ImageButton ID="DeleteButton" AlternateText="Delete" CausesValidation="false" OnClick="DeleteCondition" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:TextBox ID="SubWorkflowLabel" runat="server" />
<expressi9:ExpressionTreeView ID="SubTreeView" OnRetrieveRuntime="OnSubTreeViewRetrieveRuntime" runat="server" />
<asp:LinkButton ID="AddConditionButton" runat="server" />
<expressi9:ExpressionTreeView ID="MainTreeView" OnPopulating="OnMainTreeViewPopulating" OnRetrieveRuntime="OnMainTreeViewRetrieveRuntime" runat="server" />

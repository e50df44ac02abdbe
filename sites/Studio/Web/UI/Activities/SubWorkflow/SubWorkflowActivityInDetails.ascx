<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SubWorkflow.SubWorkflowActivityInDetails, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<asp:GridView ID="TransformationGridView" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="SourceTextBox" runat="server" /><asp:TextBox ID="TargetTextBox" runat="server" /><asp:Button ID="SourceExpressionButton" runat="server" /><asp:RequiredFieldValidator ID="SourceValidator" ControlToValidate="SourceTextBox" runat="server" /><asp:RequiredFieldValidator ID="TargetValidator" ControlToValidate="TargetTextBox" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<expressi9:ExpressionTreeView ID="MainTreeView" runat="server" />
<asp:LinkButton ID="AddConditionButton" runat="server" />
<expressi9:ExpressionTreeView ID="SubTreeView" runat="server" />

<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SubWorkflow.SubWorkflowActivityOutDetails, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<asp:TextBox ID="SubWorkflowLabel" runat="server" />
<expressi9:ExpressionTreeView ID="SubTreeView" runat="server" />
<asp:GridView ID="TransformationGridView" runat="server" />
<asp:LinkButton ID="AddConditionButton" runat="server" />
<expressi9:ExpressionTreeView ID="MainTreeView" runat="server" />

<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowExpressionBuilder, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<expressi9:ExpressionTextBox ID="ExpressionTextBox" runat="server" />
<expressi9:ExpressionTextBoxValidator ID="ExpressionTextBoxValidator" runat="server" ControlToValidate="ExpressionTextBox" />
<expressi9:ExpressionTextBoxToolbar ID="ExpressionTextBoxToolbar" runat="server" />
<asp:Label ID="ExpressionTreeViewHeader" runat="server" />
<asp:Label ID="FunctionsHeader" runat="server" />
<div id="ExpressionTreeViewHolder" runat="server"></div>
<expressi9:ExpressionTreeView ID="ExpressionTreeView" runat="server" />
<expressi9:ExpressionFuncsTreeView ID="ExpressionFuncsTreeView" runat="server" />

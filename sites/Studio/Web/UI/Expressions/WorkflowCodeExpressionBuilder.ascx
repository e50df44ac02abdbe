<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Expressions.WorkflowCodeExpressionBuilder, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="codeedit11" Namespace="SelleZo.Sequence.Design.Web.UI.CodeEditor" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<codeedit11:CodeTextBox ID="ExpressionCodeTextBox" runat="server" />
<expressi9:ExpressionTextBoxValidator ID="ExpressionTextBoxValidator" runat="server" ControlToValidate="ExpressionCodeTextBox" />
<expressi9:ExpressionTreeView ID="ExpressionTreeView" runat="server" />

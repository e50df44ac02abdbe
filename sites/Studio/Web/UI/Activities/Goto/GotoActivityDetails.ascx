<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Goto.GotoActivityDetails, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<asp:TextBox ID="TargetActivityTextBox" runat="server" />
<asp:Button ID="TargetActivityButton" runat="server" />
<expressi9:ExpressionTextBoxValidator ID="TargetExpressionTextBoxValidator" runat="server" ControlToValidate="TargetActivityTextBox" />

<%@ Control Language="C#" Inherits="SelleZo.Sequence.DebuggerVisualizers.Web.UI.QuickWatchExpression, SelleZo.Sequence.DebuggerVisualizers.Web" %>
<asp:TextBox ID="ExpressionTextBox" runat="server" />

<%@ Control Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.Expressions.TimerBasedExpressionBuilder, SelleZo.Sequence.Studio" %>
<asp:TextBox ID="IntervalTextBox" runat="server" />
<asp:DropDownList ID="TimeUnitsDropDownList" runat="server" />

<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask.DueDateEditor, SelleZo.Sequence.HotOperations.Design" %>
<asp:Label ID="DueDateLabel" runat="server" />
<asp:TextBox ID="DueDateTextBox" runat="server" />
<asp:Button ID="DueDateExpressionButton" runat="server" />
<asp:Label ID="TimeUnitLabel" runat="server" />
<asp:DropDownList ID="TimeUnitDropDown" runat="server" />

<%@ Control Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.EmailAdvancedProperties, SelleZo.Sequence.Net.Email.Design" %>
<asp:UpdatePanel ID="UpdatePanel" runat="server" />
<asp:TextBox ID="FromTextBox" runat="server" />
<asp:Button ID="FromButton" runat="server" />
<asp:CheckBox ID="highPrioirtyCheckBox" runat="server" />
<asp:TextBox ID="highPriorityTextBox" runat="server" />
<asp:Button ID="highPriorityExpressionButton" runat="server" />
<asp:Button ID="headerMessageButton" runat="server" />
<input type="hidden" id="hedaerValueHidden" runat="server" />
<asp:CustomValidator ID="SenderValidator" runat="server" />

<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Globalization.BusinessCalendarRecurrenceRuleList, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sd:GridView ID="RecurrenceRuleGridView" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:Button ID="EditButton" runat="server" /><asp:ImageButton ID="DeleteButton" runat="server" /><sf:TextBox ID="NameTextBox" runat="server" /><sf:DatePicker ID="StartDateDatePicker" runat="server" /><sf:DatePicker ID="EndDateDatePicker" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:HiddenField ID="RecurrenceRuleHiddenField" runat="server" />
<asp:Label ID="RecurrenceRulesLabel" runat="server" />
<asp:Panel ID="GridViewPanel" runat="server" />
<sf:Button ID="AddRecurrenceRuleButton" runat="server" />

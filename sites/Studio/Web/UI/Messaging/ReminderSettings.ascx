<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.ReminderSettings, SelleZo.Sequence.Design" %>
<table id="reminderSettingsTable" runat="server"></table>
<asp:UpdatePanel ID="updatePanel1" runat="server" />
<asp:CheckBox ID="addReminderCheckBox" runat="server" />
<asp:Panel ID="reminderSettingsPanel" runat="server" />
<asp:RadioButton ID="dueDateReminder" runat="server" />
<asp:TextBox ID="dueDateIntervalExpression" runat="server" />
<asp:Button ID="dueDateIntervalExpressionButton" runat="server" />
<asp:DropDownList ID="dueDateIntervalPart" runat="server" />
<asp:CustomValidator ID="DueDateValidator" OnServerValidate="OnDueDateReminderValidate" runat="server" />
<asp:Label ID="Label1" runat="server" />
<asp:RadioButton ID="activityCreationReminder" runat="server" />
<asp:TextBox ID="activityCreationIntervalExpression" runat="server" />
<asp:Button ID="activityCreationIntervalExpressionButton" runat="server" />
<asp:DropDownList ID="activityCreationIntervalPart" runat="server" />
<asp:CustomValidator ID="ActivityCreationValidator" OnServerValidate="OnActivityCreationReminderValidate" runat="server" />
<asp:RadioButton ID="explicitReminder" runat="server" />
<asp:TextBox ID="explicitReminderExpression" runat="server" />
<asp:Button ID="explicitReminderExpressionButton" runat="server" />
<asp:CustomValidator ID="ExplicitReminderValidator" OnServerValidate="OnExplicitReminderValidate" runat="server" />
<asp:CheckBox ID="usingWorkingTime" runat="server" />
<asp:DropDownList ID="reminderMode" runat="server" />

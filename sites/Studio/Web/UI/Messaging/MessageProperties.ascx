<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageProperties, SelleZo.Sequence.Design" %>
<table>
<tr id="dueDateTitleRow" runat="server"><td></td></tr>
<tr id="dueDateRow" runat="server"><td></td></tr>
<tr id="workingTimeRow" runat="server"><td></td></tr>
<tr id="enableReassigning" runat="server"><td></td></tr>
<tr id="enableAddingRecipients" runat="server"><td></td></tr>
<tr id="enableRemovingRecipients" runat="server"><td></td></tr>
<tr id="enableRestrictRecipients" runat="server"><td></td></tr>
</table>
<asp:UpdatePanel ID="updatePanelProperties" runat="server" />
<asp:DropDownList ID="emailModeDropDown" runat="server" />
<asp:TextBox ID="dueDateTextBox" runat="server" />
<asp:Button ID="dueDateExpressionButton" runat="server" />
<asp:DropDownList ID="timeZoneDropDown" runat="server" />
<asp:DropDownList ID="cmbCalculateDueDateFrom" runat="server" />
<asp:CheckBox ID="workingTimeCheckBox" runat="server" />
<asp:CheckBox ID="highPrioirtyCheckBox" runat="server" />
<asp:TextBox ID="highPriorityTextBox" runat="server" />
<asp:Button ID="highPriorityExpressionButton" runat="server" />
<asp:CheckBox ID="enableReassigningCheckBox" runat="server" />
<asp:CheckBox ID="enableAddingRecipientsCheckBox" runat="server" />
<asp:CheckBox ID="enableRemovingRecipientsCheckBox" runat="server" />
<asp:CheckBox ID="RestrictRecipientsCheckBox" runat="server" />
<asp:Label ID="lblRestrictRecipients" runat="server" />
<asp:Button ID="EditRestrictRecipientsButton" runat="server" />
<asp:HiddenField ID="RecipientPickerDefinitionHidden" runat="server" />
<asp:CustomValidator ID="DueDateValidator" runat="server" />

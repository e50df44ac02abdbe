<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobDefinitionSettingsEditor, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Panel ID="repeatJobPanel" runat="server"><sf:NumericTextBox ID="RepeatJobTextBox" runat="server" /><asp:DropDownList ID="RepeatJobTimeUnitDropDownList" runat="server" /><asp:Label ID="RepeatJobTimeUnitLabel" runat="server" /></asp:Panel>
<asp:Panel ID="frequencyJobPanel" runat="server"><asp:DropDownList ID="FrequencyJobDropDownList" runat="server" /></asp:Panel>
<asp:Panel ID="frequencyDetailsJobPanel" runat="server"><asp:Panel ID="WeeklyPanel" runat="server"><sf:ComboBox ID="weeklyDaysPicker" runat="server" /></asp:Panel><asp:Panel ID="MonthlyPanel" runat="server"><sf:ComboBox ID="MonthlyMonthsPicker" runat="server" /><sf:ComboBox ID="MonthlyDatesPicker" runat="server" /><asp:CustomValidator ID="MonthlyJoValidator" runat="server" /></asp:Panel></asp:Panel>
<sf:TimePicker ID="randomDelayedTriggerTimePicker" runat="server" />
<asp:CheckBox ID="ActivateCheckbox" runat="server" />
<sf:DateTimePicker ID="ActivateDatetimepicker" runat="server" />
<asp:RequiredFieldValidator ID="rfvActivateDatetimepicker" ControlToValidate="ActivateDatetimepicker" runat="server" />
<asp:CheckBox ID="ExpireCheckbox" runat="server" />
<sf:DateTimePicker ID="ExpireDatetimepicker" runat="server" />
<asp:RequiredFieldValidator ID="rfvExpireDatetimepicker" ControlToValidate="ExpireDatetimepicker" runat="server" />
<asp:CustomValidator ID="cvActivateVsExpireDatetimepicker" runat="server" />
<asp:DropDownList ID="DelayJobStartDropdownlist" runat="server" />
<asp:DropDownList ID="StopJobDropdownlist" runat="server" />
<asp:CheckBox ID="jobInstanceStartModeChk" runat="server" />

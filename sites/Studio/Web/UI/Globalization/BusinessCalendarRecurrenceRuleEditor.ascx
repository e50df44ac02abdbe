<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Globalization.BusinessCalendarRecurrenceRuleEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:MultiView ID="RecurrenceMultiView" runat="server" />
<table>
<tr><td id="RecurrencePatternDetails" runat="server"></td></tr>
</table>
<asp:DropDownList ID="MonthlyOrderOfDayOfWeekDropDownList" runat="server" />
<asp:DropDownList ID="MonthlyDayOfWeekDropDownList" runat="server" />
<asp:Label ID="MonthlyTheLable" runat="server" />
<asp:DropDownList ID="YearlyOrderOfDayOfWeekDropDownList" runat="server" />
<asp:DropDownList ID="YearlyDayOfWeekDropDownList" runat="server" />
<asp:Label ID="YearlyTheLable" runat="server" />
<asp:DropDownList ID="YearlyRangeMonthDropDownList" runat="server" />
<asp:DropDownList ID="YearlyRangeDaysDropDownList" runat="server" />
<asp:Label ID="YearlyStartLable" runat="server" />
<asp:Label ID="RuleNameLable" runat="server" />
<sf:TextBox ID="RuleNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="RuleNameValidator" ControlToValidate="RuleNameTextBox" runat="server" />
<asp:Label ID="RangeRecurrenceLable" runat="server" />
<asp:Label ID="StartDateLabel" runat="server" />
<sf:DatePicker ID="StartDateDatePicker" runat="server" />
<asp:RequiredFieldValidator ID="StartDateDatePickerRequiredValidator" ControlToValidate="StartDateDatePicker" runat="server" />
<asp:Label ID="EndDateLabel" runat="server" />
<sf:DatePicker ID="EndDateDatePicker" runat="server" />
<asp:RequiredFieldValidator ID="EndDateDatePickerRequiredValidator" ControlToValidate="EndDateDatePicker" runat="server" />
<asp:Label ID="InstructionLabel" runat="server" />
<asp:RadioButtonList ID="WorkingTimeRadioButtons" runat="server" />
<asp:Label ID="TimeLabel" runat="server" />
<asp:Label ID="StartLabel" runat="server" />
<sf:TimePicker ID="StartHourTimePicker" runat="server" />
<asp:RequiredFieldValidator ID="StartHourTimePickerRequiredValidator" ControlToValidate="StartHourTimePicker" runat="server" />
<asp:Label ID="EndLabel" runat="server" />
<sf:TimePicker ID="EndHourTimePicker" runat="server" />
<asp:RequiredFieldValidator ID="EndHourTimePickerRequiredValidator" ControlToValidate="EndHourTimePicker" runat="server" />
<asp:Label ID="RecurrencePatternLable" runat="server" />
<asp:RadioButtonList ID="RecurrencePatternRadioButtons" runat="server" />
<asp:Label ID="DailyEveryLable" runat="server" />
<sf:TextBox ID="DailyNumberDaysTextBox" runat="server" />
<asp:Label ID="DaysLable" runat="server" />
<asp:RequiredFieldValidator ID="NumberDaysRequiredValidator" ControlToValidate="DailyNumberDaysTextBox" runat="server" />
<asp:RegularExpressionValidator ID="NumberDaysValidator" ControlToValidate="DailyNumberDaysTextBox" runat="server" />
<asp:Label ID="WeeklyEveryLable" runat="server" />
<sf:TextBox ID="WeeklyNumberWeeksTextBox" runat="server" />
<asp:Label ID="WeeksLable" runat="server" />
<asp:RequiredFieldValidator ID="NumberWeeksRequiredValidator" ControlToValidate="WeeklyNumberWeeksTextBox" runat="server" />
<asp:RegularExpressionValidator ID="NumberWeeksValidator" ControlToValidate="WeeklyNumberWeeksTextBox" runat="server" />
<asp:CheckBoxList ID="WeeklyDaysCheckBoxList" runat="server" />
<asp:CustomValidator ID="WeeklyDaysCheckBoxListRequired" runat="server" />
<asp:RadioButton ID="MonthlyDayOfMonthRadioButton" runat="server" />
<asp:Label ID="MonthlyDayLable" runat="server" />
<sf:TextBox ID="MonthlyNumberDaysTextBox" runat="server" />
<asp:Label ID="Monthly1OfEvetyLable" runat="server" />
<sf:TextBox ID="MonthlyNumberMonth1TextBox" runat="server" />
<asp:Label ID="Months1Lable" runat="server" />
<asp:RequiredFieldValidator ID="MonthlyNumberDaysRequiredValidator" ControlToValidate="MonthlyNumberDaysTextBox" runat="server" />
<asp:RegularExpressionValidator ID="MonthlyNumberDaysValidator" ControlToValidate="MonthlyNumberDaysTextBox" runat="server" />
<asp:RegularExpressionValidator ID="MonthlyNumberMonth1Validator" ControlToValidate="MonthlyNumberMonth1TextBox" runat="server" />
<asp:RequiredFieldValidator ID="MonthlyNumberMonth1RequiredValidator" ControlToValidate="MonthlyNumberMonth1TextBox" runat="server" />
<asp:RadioButton ID="MonthlyDayOfWeekOfMonthRadioButton" runat="server" />
<div id="MonthlyOrderDiv" runat="server"></div>
<asp:Label ID="Monthly2OfEvetyLable" runat="server" />
<sf:TextBox ID="MonthlyNumberMonth2TextBox" runat="server" />
<asp:Label ID="Months2Lable" runat="server" />
<asp:RegularExpressionValidator ID="MonthlyNumberMonth2Validator" ControlToValidate="MonthlyNumberMonth2TextBox" runat="server" />
<asp:RadioButton ID="YearlyOnDateRadioButton" runat="server" />
<asp:Label ID="YearlyOnLable" runat="server" />
<sf:TextBox ID="YearlyOnDateTextBox" runat="server" />
<asp:RequiredFieldValidator ID="YearlyOnDateRequiredValidator" ControlToValidate="YearlyOnDateTextBox" runat="server" />
<asp:RegularExpressionValidator ID="YearlyOnDateValidator" ControlToValidate="YearlyOnDateTextBox" runat="server" />
<asp:RadioButton ID="YearlyDayOfWeekOfMonthRadioButton" runat="server" />
<div id="YearlyOrderDiv" runat="server"></div>
<asp:Label ID="YearlyOfEveryLable" runat="server" />
<asp:DropDownList ID="YearlyMonthDropDownList" runat="server" />
<asp:RadioButton ID="YearlyOnRangeDatesRadioButton" runat="server" />
<asp:Label ID="DatesLabel" runat="server" />
<div id="YearlyRangeDatesOrderDiv" runat="server"></div>
<asp:Label ID="numberDaysLabel" runat="server" />
<sf:TextBox ID="YearlyRangeOnDateTextBox" runat="server" />
<asp:RequiredFieldValidator ID="YearlyRangeDatesRequiredValidator" ControlToValidate="YearlyRangeOnDateTextBox" runat="server" />
<asp:RegularExpressionValidator ID="YearlyRangeDatesRegularExpressionValidator" ControlToValidate="YearlyRangeOnDateTextBox" runat="server" />
<asp:RangeValidator ID="YearlyRangeDatesRangeExpressionValidator" ControlToValidate="YearlyRangeOnDateTextBox" runat="server" />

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
<asp:RequiredFieldValidator ID="RuleNameValidator" runat="server" />
<asp:Label ID="RangeRecurrenceLable" runat="server" />
<asp:Label ID="StartDateLabel" runat="server" />
<sf:DatePicker ID="StartDateDatePicker" runat="server" />
<asp:RequiredFieldValidator ID="StartDateDatePickerRequiredValidator" runat="server" />
<asp:Label ID="EndDateLabel" runat="server" />
<sf:DatePicker ID="EndDateDatePicker" runat="server" />
<asp:RequiredFieldValidator ID="EndDateDatePickerRequiredValidator" runat="server" />
<asp:Label ID="InstructionLabel" runat="server" />
<asp:RadioButtonList ID="WorkingTimeRadioButtons" runat="server" />
<asp:Label ID="TimeLabel" runat="server" />
<asp:Label ID="StartLabel" runat="server" />
<sf:TimePicker ID="StartHourTimePicker" runat="server" />
<asp:RequiredFieldValidator ID="StartHourTimePickerRequiredValidator" runat="server" />
<asp:Label ID="EndLabel" runat="server" />
<sf:TimePicker ID="EndHourTimePicker" runat="server" />
<asp:RequiredFieldValidator ID="EndHourTimePickerRequiredValidator" runat="server" />
<asp:Label ID="RecurrencePatternLable" runat="server" />
<asp:RadioButtonList ID="RecurrencePatternRadioButtons" runat="server" />
<asp:Label ID="DailyEveryLable" runat="server" />
<sf:TextBox ID="DailyNumberDaysTextBox" runat="server" />
<asp:Label ID="DaysLable" runat="server" />
<asp:RequiredFieldValidator ID="NumberDaysRequiredValidator" runat="server" />
<asp:RegularExpressionValidator ID="NumberDaysValidator" runat="server" />
<asp:Label ID="WeeklyEveryLable" runat="server" />
<sf:TextBox ID="WeeklyNumberWeeksTextBox" runat="server" />
<asp:Label ID="WeeksLable" runat="server" />
<asp:RequiredFieldValidator ID="NumberWeeksRequiredValidator" runat="server" />
<asp:RegularExpressionValidator ID="NumberWeeksValidator" runat="server" />
<asp:CheckBoxList ID="WeeklyDaysCheckBoxList" runat="server" />
<asp:CustomValidator ID="WeeklyDaysCheckBoxListRequired" runat="server" />
<asp:RadioButton ID="MonthlyDayOfMonthRadioButton" runat="server" />
<asp:Label ID="MonthlyDayLable" runat="server" />
<sf:TextBox ID="MonthlyNumberDaysTextBox" runat="server" />
<asp:Label ID="Monthly1OfEvetyLable" runat="server" />
<sf:TextBox ID="MonthlyNumberMonth1TextBox" runat="server" />
<asp:Label ID="Months1Lable" runat="server" />
<asp:RequiredFieldValidator ID="MonthlyNumberDaysRequiredValidator" runat="server" />
<asp:RegularExpressionValidator ID="MonthlyNumberDaysValidator" runat="server" />
<asp:RegularExpressionValidator ID="MonthlyNumberMonth1Validator" runat="server" />
<asp:RequiredFieldValidator ID="MonthlyNumberMonth1RequiredValidator" runat="server" />
<asp:RadioButton ID="MonthlyDayOfWeekOfMonthRadioButton" runat="server" />
<div id="MonthlyOrderDiv" runat="server"></div>
<asp:Label ID="Monthly2OfEvetyLable" runat="server" />
<sf:TextBox ID="MonthlyNumberMonth2TextBox" runat="server" />
<asp:Label ID="Months2Lable" runat="server" />
<asp:RegularExpressionValidator ID="MonthlyNumberMonth2Validator" runat="server" />
<asp:RadioButton ID="YearlyOnDateRadioButton" runat="server" />
<asp:Label ID="YearlyOnLable" runat="server" />
<sf:TextBox ID="YearlyOnDateTextBox" runat="server" />
<asp:RequiredFieldValidator ID="YearlyOnDateRequiredValidator" runat="server" />
<asp:RegularExpressionValidator ID="YearlyOnDateValidator" runat="server" />
<asp:RadioButton ID="YearlyDayOfWeekOfMonthRadioButton" runat="server" />
<div id="YearlyOrderDiv" runat="server"></div>
<asp:Label ID="YearlyOfEveryLable" runat="server" />
<asp:DropDownList ID="YearlyMonthDropDownList" runat="server" />
<asp:RadioButton ID="YearlyOnRangeDatesRadioButton" runat="server" />
<asp:Label ID="DatesLabel" runat="server" />
<div id="YearlyRangeDatesOrderDiv" runat="server"></div>
<asp:Label ID="numberDaysLabel" runat="server" />
<sf:TextBox ID="YearlyRangeOnDateTextBox" runat="server" />
<asp:RequiredFieldValidator ID="YearlyRangeDatesRequiredValidator" runat="server" />
<asp:RegularExpressionValidator ID="YearlyRangeDatesRegularExpressionValidator" runat="server" />
<asp:RangeValidator ID="YearlyRangeDatesRangeExpressionValidator" runat="server" />

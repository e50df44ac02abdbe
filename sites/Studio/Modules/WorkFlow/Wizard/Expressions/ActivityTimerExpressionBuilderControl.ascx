<%@ Control Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.Expressions.ActivityTimerExpressionBuilder, SelleZo.Sequence.Studio" %>
<table id="WorkingTimeTable" runat="server"></table>
<asp:ListBox ID="ActivitiesListBox" runat="server" />
<asp:TextBox ID="IntervalTextBox" runat="server" />
<asp:DropDownList ID="TimeUnitsDropDownList" runat="server" />
<asp:CheckBox ID="SkipIfCompletedCheckBox" runat="server" />
<input type="checkbox" id="CheckWorkingTime" runat="server" />
<asp:DropDownList ID="FilterDropDownList" runat="server" />
<div id="UserPanel" runat="server"></div>
<div id="combo" runat="server"></div>
<asp:TextBox ID="SearchUserTextBox" runat="server" />
<asp:ImageButton ID="SearchUserImageButton" runat="server" OnClick="OnSearchUserImageButtonClick" />
<asp:ListBox ID="UserListBox" runat="server" />
<div id="DepartmentPanel" runat="server"></div>
<asp:TextBox ID="txtSearchDepartment" runat="server" />
<asp:ImageButton ID="ibtnSearchDepartment" runat="server" OnClick="OnSearchDepartmentImageButtonClick" />
<asp:ListBox ID="DepartmentListBox" runat="server" />
<div id="FieldsPanel" runat="server"></div>
<asp:ListBox ID="FieldsListBox" runat="server" />
<div id="RolesPanel" runat="server"></div>
<asp:ListBox ID="RolesListBox" runat="server" />
<div id="CalendarsPanel" runat="server"></div>
<asp:ListBox ID="CalendarsListBox" runat="server" />
<div id="SqlFunctionsPanel" runat="server"></div>
<asp:ListBox ID="SqlFunctionsListBox" runat="server" />
<asp:Button ID="AddCalendarExpressionButton" runat="server" OnClick="OnAddCalendarExpressionButton" />
<asp:ListBox ID="CalendarExpressionListBox" runat="server" />

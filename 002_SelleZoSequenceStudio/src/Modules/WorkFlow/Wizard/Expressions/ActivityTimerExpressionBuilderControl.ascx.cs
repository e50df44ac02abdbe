/*
 * Lets a user build a timer expression for a workflow: an activity, an interval with time units, a
 * skip-if-completed flag and, optionally, a working-time source picked from users, departments,
 * roles or calendars. State is kept in ViewState. On the first request OnPreRender fills the
 * lists, copies a stored ActivityTimerExpression into the controls and sets Initialized, so later
 * postbacks keep what the user entered. On each postback OnLoad reads the filter drop-down into
 * CurrentType, and OnPreRender shows only the source panel that matches it. The add button copies
 * one chosen source into CalendarExpressionListBox, and reading Expression turns the controls back
 * into an ActivityTimerExpression.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Activities;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Studio.Localization;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Studio.BaseControls;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.Expressions
{
    /// <summary>
    /// Derives from WorkflowControl, whose Workflow property supplies the activities listed in this
    /// control.
    /// </summary>
    public class ActivityTimerExpressionBuilder : WorkflowControl
    {
        /// <summary>
        /// Interval shown when no expression has been stored, so a fresh control shows 15 in
        /// IntervalTextBox.
        /// </summary>
        private const int DefaultInterval = 15;

        protected ListBox ActivitiesListBox;
        protected TextBox IntervalTextBox;
        protected DropDownList TimeUnitsDropDownList;
        protected CheckBox SkipIfCompletedCheckBox;
        protected HtmlInputCheckBox CheckWorkingTime;
        protected HtmlTable WorkingTimeTable;
        protected DropDownList FilterDropDownList;
        protected HtmlGenericControl UserPanel;
        protected HtmlGenericControl combo;
        protected TextBox SearchUserTextBox;
        protected ImageButton SearchUserImageButton;
        protected ListBox UserListBox;
        protected HtmlGenericControl DepartmentPanel;
        protected TextBox txtSearchDepartment;
        protected ImageButton ibtnSearchDepartment;
        protected ListBox DepartmentListBox;
        protected HtmlGenericControl FieldsPanel;
        protected ListBox FieldsListBox;
        protected HtmlGenericControl RolesPanel;
        protected ListBox RolesListBox;
        protected HtmlGenericControl CalendarsPanel;
        protected ListBox CalendarsListBox;
        protected HtmlGenericControl SqlFunctionsPanel;
        protected ListBox SqlFunctionsListBox;
        protected Button AddCalendarExpressionButton;
        protected ListBox CalendarExpressionListBox;

        /// <summary>
        /// The setter only stores the value, and it reaches the controls in the first OnPreRender,
        /// so a value set after Initialized is true is not shown. The getter lays the current
        /// control values over the stored expression.
        /// </summary>
        public ActivityTimerExpression Expression
        {
            get
            {
                EnsureChildControls();
                return GetExpression();
            }
            set
            {
                EnsureChildControls();
                ViewState["Expression"] = value;
            }
        }

        /// <summary>
        /// Once true, OnPreRender stops refilling the lists and OnLoad starts taking CurrentType
        /// from the filter drop-down.
        /// </summary>
        protected bool Initialized
        {
            get { return this.ViewState.Get<bool>("Initialized"); }
            set { this.ViewState.Set("Initialized", value); }
        }

        /// <summary>
        /// Chooses which source list the add button reads and which panel is visible. On postbacks
        /// OnLoad overwrites it from FilterDropDownList, so a value set from outside lasts only
        /// until the next load.
        /// </summary>
        public ActivityTimerExpressionExpressionType CurrentType
        {
            get { return this.ViewState.Get<ActivityTimerExpressionExpressionType>("CurrentType"); }
            set { this.ViewState.Set("CurrentType", value); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            AddEventsAndAttributes();

            // On the first request the filter is not filled until OnPreRender, so its value can't
            // be parsed yet. Users is the starting type, and OnPreRender may replace it with the
            // stored expression's type.
            if (!Initialized)
            {
                CurrentType = ActivityTimerExpressionExpressionType.Users;
                return;
            }

            // Filter values are the enum's integers as text (see FillFilterDropDownList), so the
            // posted value casts straight back to the chosen type.
            CurrentType = (ActivityTimerExpressionExpressionType)int.Parse(FilterDropDownList.SelectedValue);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Registration runs on every request, postbacks included, and comes before the
            // first-time fill below.
            this.RegisterControlOnClient(WorkingTimeTable);
            this.RegisterControlOnClient(FilterDropDownList);
            this.RegisterControlOnClient(UserListBox);
            this.RegisterControlOnClient(DepartmentListBox);
            this.RegisterControlOnClient(FieldsListBox);
            this.RegisterControlOnClient(RolesListBox);
            this.RegisterControlOnClient(CalendarsListBox);
            this.RegisterControlOnClient(SqlFunctionsListBox);
            this.RegisterControlOnClient(UserPanel);
            this.RegisterControlOnClient(DepartmentPanel);
            this.RegisterControlOnClient(FieldsPanel);
            this.RegisterControlOnClient(RolesPanel);
            this.RegisterControlOnClient(CalendarsPanel);
            this.RegisterControlOnClient(SqlFunctionsPanel);
            this.RegisterControlOnClient(SearchUserTextBox);
            this.RegisterControlOnClient(SearchUserImageButton);
            this.RegisterControlOnClient(AddCalendarExpressionButton);
            this.RegisterControlOnClient(txtSearchDepartment);
            this.RegisterControlOnClient(ibtnSearchDepartment);

            // Runs once for the control; afterwards list contents and selections come back from
            // ViewState instead of being rebuilt.
            if (!Initialized)
            {
                FillLists();

                // activities list box
                ActivitiesListBox.Items.Clear();
                // Activities are sorted by name, and each item's value is the activity Id, which
                // GetExpression turns back into a Guid.
                foreach (Activity activity in Workflow.Activities.Cast<Activity>().OrderBy(order => order.Name))
                {
                    ListItem li = new ListItem();
                    li.Value = activity.Id.ToString();
                    li.Text = activity.Name;
                    ActivitiesListBox.Items.Add(li);
                }

                // expression
                ActivityTimerExpression expression = ViewState["Expression"] as ActivityTimerExpression;
                if (expression != null)
                {
                    if (expression.ActivityRef != null)
                    {
                        // Pre-selects the stored activity by its Id; if the workflow no longer has
                        // it, nothing is selected.
                        ListItem li = ActivitiesListBox.Items.FindByValue(expression.ActivityRef.ToId.ToString());
                        if (li != null)
                        {
                            li.Selected = true;
                        }
                    }

                    SkipIfCompletedCheckBox.Checked = expression.SkipIfCompleted;

                    // Time units are matched by their byte value as text, the same form that
                    // Enum.Parse reads back in GetExpression.
                    TimeUnitsDropDownList.SelectedValue = ((byte)expression.TimeUnits).ToString(CultureInfo.InvariantCulture);

                    CheckWorkingTime.Checked = expression.UseWorkingTime;

                    // The saved source is restored as the only item of CalendarExpressionListBox,
                    // and the filter moves to its type so that the matching panel is shown.
                    if (expression.UseWorkingTime)
                    {
                        ListItem li = new ListItem(expression.WorkingTimeExpressionName, expression.WorkingTimeExpression);
                        CalendarExpressionListBox.Items.Clear();
                        CalendarExpressionListBox.Items.Add(li);
                        CurrentType = expression.WorkingTimeExpressionType;
                        FilterDropDownList.SelectedValue = ((int)CurrentType).ToString();
                    }
                }

                // With no stored expression the box shows 15; otherwise it shows the stored
                // interval, so 30 appears as "30".
                int interval = expression == null ? DefaultInterval : expression.Interval;
                IntervalTextBox.Text = interval.ToString(CultureInfo.InvariantCulture);

                Initialized = true;
            }

            // Only the panel whose type equals CurrentType is displayed, and the working-time
            // table follows the check box.
            UserPanel.Style["display"] = CurrentType == ActivityTimerExpressionExpressionType.Users ? "Block" : "None";
            DepartmentPanel.Style["display"] = CurrentType == ActivityTimerExpressionExpressionType.Departments ? "Block" : "None";
            FieldsPanel.Style["display"] = CurrentType == ActivityTimerExpressionExpressionType.Fields ? "Block" : "None";
            RolesPanel.Style["display"] = CurrentType == ActivityTimerExpressionExpressionType.Roles ? "Block" : "None";
            CalendarsPanel.Style["display"] = CurrentType == ActivityTimerExpressionExpressionType.Calendars ? "Block" : "None";
            SqlFunctionsPanel.Style["display"] = CurrentType == ActivityTimerExpressionExpressionType.SqlFunctions ? "Block" : "None";
            WorkingTimeTable.Style["display"] = CheckWorkingTime.Checked ? "Block" : "None";
        }

        /// <summary>
        /// Starts from the stored expression, or a new one, and overwrites its fields from the
        /// controls. The activity therefore keeps its stored value when nothing is selected in the
        /// list.
        /// </summary>
        private ActivityTimerExpression GetExpression()
        {
            ActivityTimerExpression expression = ViewState["Expression"] as ActivityTimerExpression;
            if (expression == null)
            {
                expression = new ActivityTimerExpression();
            }

            // activity
            if (ActivitiesListBox.SelectedIndex != -1)
            {
                expression.ActivityRef = new ActivityReference(new Guid(ActivitiesListBox.SelectedValue));
            }

            // interval
            int interval;
            // Text that isn't an integer, such as "abc" or an empty box, gives 0; "45" gives 45.
            if (int.TryParse(IntervalTextBox.Text, out interval))
            {
                expression.Interval = interval;
            }
            else
            {
                expression.Interval = 0;
            }

            // time units
            expression.TimeUnits = (TimerExpressionUnits)Enum.Parse(typeof(TimerExpressionUnits), TimeUnitsDropDownList.SelectedValue);

            // skip if completed
            expression.SkipIfCompleted = SkipIfCompletedCheckBox.Checked;

            // working time
            expression.UseWorkingTime = CheckWorkingTime.Checked;
            // Working time is kept only when a calendar source has been added. Otherwise the flag
            // is cleared and the fields are reset to empty / None, so a ticked box with no
            // source is saved as not using working time.
            if (CheckWorkingTime.Checked)
            {
                if (CalendarExpressionListBox.Items.Count > 0)
                {
                    expression.WorkingTimeExpression = CalendarExpressionListBox.Items[0].Value;
                    expression.WorkingTimeExpressionName = CalendarExpressionListBox.Items[0].Text;
                    // The type is read from the filter's value at the moment Expression is read,
                    // alongside the single item in CalendarExpressionListBox.
                    expression.WorkingTimeExpressionType = (ActivityTimerExpressionExpressionType)int.Parse(FilterDropDownList.SelectedValue);
                }
                else
                {
                    expression.WorkingTimeExpression = string.Empty;
                    expression.WorkingTimeExpressionName = string.Empty;
                    expression.WorkingTimeExpressionType = ActivityTimerExpressionExpressionType.None;
                    expression.UseWorkingTime = false;
                }
            }

            // With the box unticked, WorkingTimeExpression, its name and its type keep whatever
            // the stored expression held; only UseWorkingTime is false.
            return expression;
        }

        /// <summary>
        /// Wires the client handlers: changing the filter runs SelectClassOnChange, and
        /// double-clicking any source list runs AddCalendarExpression.
        /// </summary>
        private void AddEventsAndAttributes()
        {
            FilterDropDownList.Attributes.Add("onchange", "SelectClassOnChange(this)");
            UserListBox.Attributes.Add("ondblclick", "AddCalendarExpression()");
            DepartmentListBox.Attributes.Add("ondblclick", "AddCalendarExpression()");
            FieldsListBox.Attributes.Add("ondblclick", "AddCalendarExpression()");
            RolesListBox.Attributes.Add("ondblclick", "AddCalendarExpression()");
            CalendarsListBox.Attributes.Add("ondblclick", "AddCalendarExpression()");
            SqlFunctionsListBox.Attributes.Add("ondblclick", "AddCalendarExpression()");
        }

        private void FillFilterDropDownList()
        {
            FilterDropDownList.Items.Clear();

            // None, Fields and SqlFunctions are left out of the filter, so only Users, Departments,
            // Roles and Calendars can be chosen there.
            foreach (ActivityTimerExpressionExpressionType item in Enum.GetValues(typeof(ActivityTimerExpressionExpressionType)))
            {
                switch (item)
                {
                    case ActivityTimerExpressionExpressionType.None:
                    case ActivityTimerExpressionExpressionType.Fields:
                    case ActivityTimerExpressionExpressionType.SqlFunctions:
                        break;
                    default:
                        // Item text is the enum name and the value is its integer as text, which
                        // OnLoad and GetExpression parse back with int.Parse.
                        FilterDropDownList.Items.Add(new ListItem(item.ToString(), ((int)item).ToString()));
                        break;
                }
            }
        }

        private void FillLists()
        {
            // Called only from the first-time branch of OnPreRender; search and paging refill the
            // user and department lists on their own.
            FillFilterDropDownList();
            FillUserListBox();
            FillDepartmentListBox();
            FillFieldsListBox();
            FillRolesListBox();
            FillCalendarsListBox();
            FillSqlFunctionsListBox();
        }

        private void FillUserListBox()
        {
            UserListBox.Items.Clear();

            var administrationService = WorkflowEngineHttpModule.Engine.GetService<IAdministrationService>();

            // Asks for one page of users, page UsersListIndex, filtered by the search box text,
            // with a count one below the list's Rows. The "..." item added afterwards, valued -99,
            // is what OnAddCalendarExpressionButton takes as a request for the next page.
            using (var dr = administrationService.GetDataForCombo(UserListBox.Rows - 1, UsersListIndex, "ViewComboEmpNew", "fldid", "EmpName", SearchUserTextBox.Text, 0, 0))
            {
                // DataBind reads the data inside the using block, before it is disposed.
                UserListBox.DataSource = dr;
                UserListBox.DataBind();
                UserListBox.Items.Add(new ListItem("...", "-99"));
            }
        }

        private void FillDepartmentListBox()
        {
            DepartmentListBox.Items.Clear();

            var administrationService = WorkflowEngineHttpModule.Engine.GetService<IAdministrationService>();

            // Same paging scheme as the user list: page DepartmentsListIndex, filtered by the
            // department search text, followed by a "..." item valued -99.
            using (var dr = administrationService.GetDataForCombo(DepartmentListBox.Rows - 1, DepartmentsListIndex, "ViewDepartmentsWithoutQueue", "fldid", "fldName", txtSearchDepartment.Text, 0, 0))
            {
                DepartmentListBox.DataSource = dr;
                DepartmentListBox.DataBind();
                DepartmentListBox.Items.Add(new ListItem("...", "-99"));
            }
        }

        private void FillFieldsListBox()
        {
        }

        private void FillRolesListBox()
        {
            RolesListBox.Items.Clear();

            // Lists only blocking activities. For an activity named Approve the value is
            // "{Approve}.CreatedBy.CalendarId" and the text is "Approve - Creator".
            foreach (Activity activity in Workflow.Activities.OfType<IBlockingActivity>().Cast<Activity>().OrderBy(order => order.Name))
            {
                ListItem li = new ListItem();
                li.Value = string.Concat("{", activity.Name, "}.CreatedBy.CalendarId");
                li.Text = activity.Name + " - Creator";
                RolesListBox.Items.Add(li);
            }
        }

        private void FillCalendarsListBox()
        {
            CalendarsListBox.Items.Clear();

            var administrationService = WorkflowEngineHttpModule.Engine.GetService<IAdministrationService>();

            // No text or value fields are set in this method, and no "..." paging item is added to
            // this list.
            CalendarsListBox.DataSource = administrationService.GetCalendars();
            CalendarsListBox.DataBind();
        }

        private void FillSqlFunctionsListBox()
        {
        }

        /// <summary>
        /// A new search starts again from page 1 using the search box text.
        /// </summary>
        protected void OnSearchUserImageButtonClick(object sender, ImageClickEventArgs e)
        {
            UsersListIndex = 1;
            FillUserListBox();
        }

        /// <summary>
        /// A department search likewise restarts at page 1 with the text in txtSearchDepartment.
        /// </summary>
        protected void OnSearchDepartmentImageButtonClick(object sender, ImageClickEventArgs e)
        {
            DepartmentsListIndex = 1;
            FillDepartmentListBox();
        }

        /// <summary>
        /// Reads only the list that matches CurrentType. For users and departments, picking "..."
        /// loads the next page instead of adding a source: on page 1, UsersListIndex becomes 2 and
        /// the list is refilled. An added item replaces the previous one, so at most one source is
        /// kept, which GetExpression reads as Items[0].
        /// </summary>
        protected void OnAddCalendarExpressionButton(object sender, EventArgs e)
        {
            ListItem li = null;
            if (CurrentType == ActivityTimerExpressionExpressionType.Users)
            {
                // With nothing selected SelectedValue is empty, so neither branch runs and the
                // list stays as it is.
                if (UserListBox.SelectedIndex != -1
                    && (UserListBox.SelectedValue != "-99"))

                    li = new ListItem(UserListBox.SelectedItem.Text, UserListBox.SelectedValue);
                else if (UserListBox.SelectedValue == "-99")
                {
                    UsersListIndex++;
                    FillUserListBox();
                }
            }

            if (CurrentType == ActivityTimerExpressionExpressionType.Departments)
            {
                // Same rule as for users: a real department is added, while "..." advances
                // DepartmentsListIndex and refills the list.
                if (DepartmentListBox.SelectedIndex != -1
                    && (DepartmentListBox.SelectedValue != "-99"))
                    li = new ListItem(DepartmentListBox.SelectedItem.Text, DepartmentListBox.SelectedValue);
                else if (DepartmentListBox.SelectedValue == "-99")
                {
                    DepartmentsListIndex++;
                    FillDepartmentListBox();
                }
            }

            if (CurrentType == ActivityTimerExpressionExpressionType.Fields)
            {
                if (FieldsListBox.SelectedIndex != -1)
                    li = new ListItem(FieldsListBox.SelectedItem.Text, FieldsListBox.SelectedValue);
            }

            if (CurrentType == ActivityTimerExpressionExpressionType.Roles)
            {
                if (RolesListBox.SelectedIndex != -1)
                    li = new ListItem(RolesListBox.SelectedItem.Text, RolesListBox.SelectedValue);
            }

            if (CurrentType == ActivityTimerExpressionExpressionType.Calendars)
            {
                if (CalendarsListBox.SelectedIndex != -1)
                    li = new ListItem(CalendarsListBox.SelectedItem.Text, CalendarsListBox.SelectedValue);
            }

            if (CurrentType == ActivityTimerExpressionExpressionType.SqlFunctions)
            {
                if (SqlFunctionsListBox.SelectedIndex != -1)
                    li = new ListItem(SqlFunctionsListBox.SelectedItem.Text, SqlFunctionsListBox.SelectedValue);
            }

            // When nothing usable was picked, the current source in CalendarExpressionListBox is
            // kept.
            if (li != null)
            {
                CalendarExpressionListBox.Items.Clear();
                CalendarExpressionListBox.Items.Add(li);
            }
        }

        #region Users list index maintenance

        /// <summary>
        /// Page number of the user list, 1 when nothing is stored yet. Searching resets it to 1,
        /// and picking "..." adds 1 to it.
        /// </summary>
        protected int UsersListIndex
        {
            get { return ViewState["UserPageIndex"] != null ? (int)ViewState["UserPageIndex"] : 1; }
            set { ViewState["UserPageIndex"] = value; }
        }

        #endregion

        #region Dept list index maintenance

        /// <summary>
        /// Page number of the department list, kept under its own ViewState key. It starts at 1, is
        /// reset by a search and is increased by picking "...".
        /// </summary>
        protected int DepartmentsListIndex
        {
            get { return ViewState["DepartmentssListIndex"] != null ? (int)ViewState["DepartmentssListIndex"] : 1; }
            set { ViewState["DepartmentssListIndex"] = value; }
        }
        #endregion

    }
}

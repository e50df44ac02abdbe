/*
 * Edits a DimensionsPanel web part's workspace, dashboard, layout direction and column count
 * through controls that the Editor base class places in its update panel. The workspace list is
 * filled from the workflow definition service when the controls are built. Choosing a workspace
 * posts back and refills the dashboard list from that workspace's dashboard extension. SyncChanges
 * copies the panel's values into the controls, and ApplyChanges copies them back.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    /// <summary>
    /// Provides a user interface for editing the DimensionsPanel server control properties within a Web Parts Framework WebPart control.
    /// </summary>
    public class DimensionsEditor : Editor
    {
        private TextBox countColumnsTextBox;
        private DropDownList reportsDropDownList;
        private DropDownList workspacesDropDownList;
        private DropDownList directionDropDownList;

        /// <summary>
        /// Text that is not a whole number, such as an empty box or "4x", reads back as 0, because
        /// the failed TryParse leaves its output at 0.
        /// </summary>
        protected int CountColumns
        {
            get
            {
                EnsureChildControls();
                int countColumns;
                int.TryParse(countColumnsTextBox.Text, out countColumns);
                return countColumns;
            }
            set
            {
                EnsureChildControls();
                countColumnsTextBox.Text = value.ToString();
            }
        }

        /// <summary>
        /// The setter first rebuilds the dashboard list for the selected workspace. A dashboard id
        /// that does not belong to that workspace finds no item, so the blank first entry stays
        /// shown.
        /// </summary>
        protected Guid ReportId
        {
            get
            {
                EnsureChildControls();
                Guid dashboardId;
                GuidUtil.TryParse(reportsDropDownList.SelectedValue, out dashboardId);
                return dashboardId;
            }
            set
            {
                EnsureChildControls();
                LoadReportDropDownList();

                var item = reportsDropDownList.Items.FindByValue(value.ToString());
                if (item != null)
                    item.Selected = true;
            }
        }

        protected Guid WorkflowSpaceId
        {
            get
            {
                EnsureChildControls();
                Guid dashboardId;
                GuidUtil.TryParse(workspacesDropDownList.SelectedValue, out dashboardId);
                return dashboardId;
            }
            set
            {
                EnsureChildControls();
                var item = workspacesDropDownList.Items.FindByValue(value.ToString());
                if (item != null)
                {
                    // A DropDownList does not allow more than one selected item when it renders,
                    // so the old selection is cleared before the saved workspace is marked. An id
                    // that is not in the list keeps the current selection.
                    workspacesDropDownList.ClearSelection();
                    item.Selected = true;
                }
            }
        }

        protected RepeatDirection Direction
        {
            get
            {
                EnsureChildControls();
                // Items carry the enum's numeric value as text, for example the string of
                // (int)RepeatDirection.Vertical. Enum.Parse accepts that numeric form as well as
                // names.
                return (RepeatDirection)Enum.Parse(typeof(RepeatDirection), directionDropDownList.SelectedValue, true);
            }
            set
            {
                EnsureChildControls();
                // The value must be Horizontal or Vertical. The DropDownList setter throws when
                // given a SelectedValue that matches no item.
                directionDropDownList.SelectedValue = ((int)value).ToString();
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Workspace
            CreateDropDownListEditorPart("workspacesDropDownList", @RsManager.GetString("WorkflowSpace"), true, out workspacesDropDownList);

            var svc = this.Engine.GetService<IWorkflowDefinitionService>();

            workspacesDropDownList.DataTextField = "Alias";
            workspacesDropDownList.DataValueField = "Id";
            workspacesDropDownList.DataSource = svc.WorkflowSpaces;
            workspacesDropDownList.DataBind();
            // This blank entry carries Guid.Empty, which LoadReportDropDownList treats as no
            // workspace chosen. It is inserted after DataBind because binding replaces the
            // existing items.
            workspacesDropDownList.Items.Insert(0, new ListItem(string.Empty, Guid.Empty.ToString()));

            workspacesDropDownList.SelectedIndexChanged += OnWorkspacesSelectedIndexChanged;
            // AutoPostBack makes a new workspace choice post back at once, so the dashboard list
            // is rebuilt before the user picks a report.
            workspacesDropDownList.AutoPostBack = true;

            // Report
            CreateDropDownListEditorPart("reportDropDownList", @RsManager.GetString("Dashboard"), true, out reportsDropDownList);

            // Layout Direction
            CreateDropDownListEditorPart("directionDropDownList", @RsManager.GetString("Direction"), true, out directionDropDownList);
            directionDropDownList.Items.Add(new ListItem(@RsManager.GetString("Horizontal"), ((int)RepeatDirection.Horizontal).ToString()));
            directionDropDownList.Items.Add(new ListItem(@RsManager.GetString("Vertical"), ((int)RepeatDirection.Vertical).ToString()));

            // Count columns
            CreateTextEditorPart("countColumns", @RsManager.GetString("CountColumns"), out countColumnsTextBox);
        }

        void OnWorkspacesSelectedIndexChanged(object sender, EventArgs e)
        {
            LoadReportDropDownList();
        }

        private void LoadReportDropDownList()
        {
            EnsureChildControls();

            // The blank Guid.Empty entry is added first. This keeps a no-report choice when no
            // workspace is chosen, when the workspace lookup fails, or when the workspace has no
            // dashboard extension.
            reportsDropDownList.Items.Clear();
            reportsDropDownList.Items.Insert(0, new ListItem(string.Empty, Guid.Empty.ToString()));

            if(WorkflowSpaceId != Guid.Empty)
            {
                WorkflowSpace workflowSpace;
                var svc = Engine.GetService<IWorkflowDefinitionService>();
                var result = svc.TryGetWorkflowSpace(WorkflowSpaceId, out workflowSpace);

                // An unknown workspace id leaves only the blank entry in the list.
                if (result == false)
                    return;

                var dash = workflowSpace.Extensions.Find<WorkflowSpaceDashboardExtension>();

                if(dash != null)
                {
                    reportsDropDownList.DataTextField = "Name";
                    reportsDropDownList.DataValueField = "Id";
                    reportsDropDownList.DataSource = dash.Dashboards;
                    reportsDropDownList.DataBind();
                    // DataBind discarded the entry added above, so the blank choice is inserted
                    // again ahead of the bound dashboards.
                    reportsDropDownList.Items.Insert(0, new ListItem(string.Empty, Guid.Empty.ToString()));
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {

        }

        public override bool ApplyChanges()
        {
            // When the edited web part is not a DimensionsPanel, nothing changes and the method
            // returns false.
            var panel = this.WebPartToEdit as DimensionsPanel;

            if (panel != null)
            {
                panel.CountColumns = CountColumns;
                panel.WorkflowSpaceId = WorkflowSpaceId;
                panel.DashboardId = ReportId;
                panel.RepeatDirection = Direction;
                return true;
            }
            return false;
        }

        public override void SyncChanges()
        {
            var panel = this.WebPartToEdit as DimensionsPanel;

            if (panel != null)
            {
                CountColumns = panel.CountColumns;
                WorkflowSpaceId = panel.WorkflowSpaceId;
                // ReportId must be set after WorkflowSpaceId, because its setter loads dashboards
                // for whichever workspace is selected at that moment.
                ReportId = panel.DashboardId;
                Direction = panel.RepeatDirection;
            }
        }
    }
}

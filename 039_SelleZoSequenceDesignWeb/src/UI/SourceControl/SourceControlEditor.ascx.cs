/*
 * Builds the grid in the source control tab of the workflow designer, showing the check-out status
 * of a workflow and each of its activities. On every load, BindData fills a DataSet from the
 * source control service and binds it to ActivitiesGridView. The page also writes the current user
 * id and the application root into client script variables, which scripts outside this class can
 * read. If no source control service is available, the grid gets a table with columns but no rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Common;

namespace SelleZo.Sequence.Design.Web.UI.SourceControl
{

    public class SourceControlEditor : WorkflowElementDesignerView<Workflow>
    {
        #region Fields (6)

        /// <summary>
        /// The name of the only table in the DataSet. It is used both to create the table and to
        /// look it up.
        /// </summary>
        private readonly string tableName = "Activities";

        protected RadButton checkInButton;
        protected RadButton checkOutButton;
        protected UpdatePanel ActivitiesListUpdatePanel;

        protected RadButton undoChangesButton;
        protected Sequence.Design.Web.UI.WebControls.GridView ActivitiesGridView;

        #endregion Fields

        /// <summary>
        /// The workflow being edited, taken from the designer host on every access.
        /// </summary>
        private Workflow workflow
        {
            get { return this.Host.WorkflowElement; }
        }

        #region Methods

        /// <summary>
        /// Data is bound on every load, postbacks included, so the grid always shows the current
        /// status.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            BindData();

            // Writes a global currentUserId variable, letting client script compare it with each
            // row's CheckedOutToId.
            this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "CurrentUserId", "<script>var currentUserId='" + CurrentUser.UserId + "';</script>");
        }

        protected override void OnPreRender(EventArgs e)
        {
            // ResolveUrl("~") gives the application root path, exposed to script as
            // applicationPath.
            this.Page.ClientScript.RegisterStartupScript(typeof(Page), "applicationPath", "var applicationPath='" + this.ResolveUrl("~") + "'; ", true);
        }

        private void BindData()
        {
            this.ActivitiesGridView.DataSource = GetConnections();
            this.ActivitiesGridView.DataBind();
        }

        /// <summary>
        /// Returns one row for the workflow itself, then one row per activity sorted by name. Every
        /// row carries the workflow's id in WorkflowId.
        /// </summary>
        private DataSet GetConnections()
        {
            DataSet dSet = new DataSet();
            dSet.Tables.Add(tableName);
            dSet.Tables[tableName].Columns.Add("ActivityName");
            dSet.Tables[tableName].Columns.Add("ActivityId");
            dSet.Tables[tableName].Columns.Add("ActivityType");
            dSet.Tables[tableName].Columns.Add("ActivityTypeId");
            dSet.Tables[tableName].Columns.Add("Status");
            dSet.Tables[tableName].Columns.Add("CheckedOutTo");
            dSet.Tables[tableName].Columns.Add("CheckedOutToId");
            dSet.Tables[tableName].Columns.Add("LastUpdated");
            dSet.Tables[tableName].Columns.Add("WorkflowId");

            ISourceControlService sourceControlService = this.GetService<ISourceControlService>();
            if (sourceControlService != null)
            {
                // The returned status collection is indexed by element, and the same lookup serves
                // the workflow and each activity.
                var workflowList = sourceControlService.GetWorkflowElementsStatus(this.workflow);
                var obsService = this.GetService<IObsService>();

                // The workflow row is named "Workflow", with an empty type name and Guid.Empty as
                // its type id.
                DataRow row = dSet.Tables[tableName].NewRow();
                row["ActivityName"] = "Workflow";
                row["ActivityId"] = this.workflow.Id;
                row["ActivityType"] = string.Empty;
                row["ActivityTypeId"] = Guid.Empty.ToString();
                // CheckedOutTo and CheckedOutToId are filled only for checked-out elements and
                // stay empty otherwise.
                if (workflowList[workflow].IsCheckedOut)
                {
                    var checkedOutUserId = workflowList[workflow].CheckedOutByUserId;
                    var userInfo = obsService.GetUserByUserId(checkedOutUserId);
                    row["Status"] = "Checked Out";
                    // If the user lookup returns null, the raw id is shown instead, for example
                    // "Deleted user ID: 42".
                    row["CheckedOutTo"] = (userInfo != null) ? userInfo.DisplayName : "Deleted user ID: " + checkedOutUserId;
                    row["CheckedOutToId"] = checkedOutUserId;
                }
                else
                {
                    row["Status"] = "Checked In";
                }
                // The timestamp is formatted with the current globalization date-time format.
                row["LastUpdated"] = this.workflow.UpdatedAt.ToString(GlobalizationInfo.Current.DateTimeFormat);
                row["WorkflowId"] = this.workflow.Id.ToString();
                dSet.Tables[tableName].Rows.Add(row);

                foreach (var activity in workflow.Activities.OrderBy(a => a.Name))
                {
                    // The metadata attribute is read from the activity's own type only, because
                    // inherit is false.
                    var attributes = activity.GetType().GetCustomAttributes(typeof(Sequence.ComponentModel.ActivityMetadataAttribute), false);

                    row = dSet.Tables[tableName].NewRow();
                    row["ActivityName"] = activity.Name;
                    row["ActivityId"] = activity.Id;
                    row["ActivityType"] = WfUtil.GetActivityDisplayName(activity);
                    // Braces are stripped from the attribute's Guid string, so "{x}" becomes "x".
                    // This matches the form of the other id columns.
                    row["ActivityTypeId"] = ((Sequence.ComponentModel.ActivityMetadataAttribute)(attributes[0])).Guid.Replace("{", "").Replace("}", "");

                    if (workflowList[activity].IsCheckedOut)
                    {
                        var checkedOutUserId = workflowList[activity].CheckedOutByUserId;
                        var userInfo = obsService.GetUserByUserId(checkedOutUserId);
                        row["Status"] = "Checked Out";
                        row["CheckedOutTo"] = (userInfo != null) ? userInfo.DisplayName : "Deleted user ID: " + checkedOutUserId;
                        row["CheckedOutToId"] = checkedOutUserId;
                    }
                    else
                    {
                        row["Status"] = "Checked In";
                    }
                    row["LastUpdated"] = activity.UpdatedAt.ToString(GlobalizationInfo.Current.DateTimeFormat);
                    row["WorkflowId"] = this.workflow.Id.ToString();
                    dSet.Tables[tableName].Rows.Add(row);
                }
            }

            return dSet;
        }

        #endregion Methods
    }
}

/*
 * Manages the named activity groups of a workflow, whose id comes from the workflowId query value.
 * The groups drop-down lists every group after a leading empty item. Choosing a group fills one
 * list box with its member activities and the other with the remaining workflow activities.
 * Buttons create or delete a group and move the selected activity into or out of the selected
 * group. Each change is made on the root of a workflow edit context, submitted, mirrored in the
 * lists and followed by RefreshWorkflow. Checkout exceptions are shown to the user and other
 * failures are logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.ComponentModel.Collections;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Metadata;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Validation;
using SelleZo.Sequence.Web.Security;


namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
    public partial class GroupManage : Studio.BasePages.WorkflowPage
    {
        #region Page Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request; new Guid throws when workflowId is missing or is not a GUID.
            WorkflowId = new Guid(Request.QueryString["workflowId"]);

            // Lists are loaded only on the first request; after that, only the event handlers
            // reload them.
            if (!Page.IsPostBack)
            {
                LoadGroupList();
                LoadWfactList();
            }

            // the drpWfactList is enabled only if a group is selected in the 'Groups' drop-down
            drpWfactList.Enabled = drpGroups.SelectedValue != string.Empty;

            // Add double click handler 
            drpGroupActList.Attributes["ondblclick"] =  "document.getElementById(\"btnDelete\").click()";
            // A double-click on either list clicks the matching button, so this relies on the
            // buttons rendering with the client ids btnSender and btnDelete.
            drpWfactList.Attributes["ondblclick"] = "document.getElementById(\"btnSender\").click()";

            //Register variables to the page
            StringBuilder script = new StringBuilder();
            script.Append("<script type=\"text/javascript\">\n<!--\n\t");
            // Exposes the GroupNameEmpty resource text to client script as groupNameEmpty,
            // registered once per page under the key "variables".
            script.AppendFormat("var groupNameEmpty = \"{0}\";\n",Resources.RsAlerts.GroupNameEmpty);
            script.Append("//-->\n</script>\n");
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "variables", script.ToString());
        }

        #endregion

        #region Render

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }

        #endregion

        #region Utils

        /// <summary>
        /// Fills the groups drop-down with each group's name as both text and value. The empty item
        /// is inserted at index 0 in every case. For example, groups A and B give the items "", A,
        /// B, so no group starts selected.
        /// </summary>
        private void LoadGroupList()
        {
            //Clean all items from the Groups combobox
            drpGroups.Items.Clear();

            //Re-Load Groups
            if (DesignService != null)
            {
                if (Workflow.ActivityGroups != null)
                {
                    foreach (ActivityGroup actGroup in Workflow.ActivityGroups)
                    {
                        ListItem item = new ListItem(actGroup.Name, actGroup.Name);
                        drpGroups.Items.Add(item);
                    }
                }
            }

            // Add empty value
            drpGroups.Items.Insert(0, new ListItem(string.Empty, string.Empty));
        }

        /// <summary>
        /// Lists the selected group's members, using the activity name as text and the activity id
        /// as value. btnDelete later parses that value back into a Guid, and references whose
        /// Activity is null are skipped.
        /// </summary>
        private void LoadGroupActList()
        {
            // Clean all items from the drpGroupActList list
            drpGroupActList.Items.Clear();

            // If the group name is an empty string its because this is the first time we enter the page
            // and we dont have any group selected, therfor we won't load  
            if (!string.IsNullOrEmpty(drpGroups.SelectedValue) && (DesignService != null))
            {
                ActivityGroup group = Workflow.ActivityGroups.Where(g => g.Name == drpGroups.SelectedValue).FirstOrDefault();

                foreach (ActivityReference actRef in group.Activities)
                {
                    if (actRef.Activity != null)
                    {
                        drpGroupActList.Items.Add(new ListItem(actRef.Activity.Name, actRef.Activity.Id.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Load workflow Activities into the drpWfactList control.
        /// </summary>
        private void LoadWfactList()
        {
            // Clean all items from the drpWfactList list
            drpWfactList.Items.Clear();

            IEnumerable<Activity> filteredActivitites = null;

            //filter out the activities already in the current group
            if (drpGroups.SelectedValue != string.Empty)
            {
                ActivityGroup group = Workflow.ActivityGroups.Where(g => g.Name == drpGroups.SelectedValue).FirstOrDefault();

                // With a group selected, Start and End events and activities the group already
                // references (matched by ToId) are left out. For example, activities S, A, B, E
                // with group {A} give just B.
                filteredActivitites = Workflow.Activities.
                    Where(act => !(act is EndEventActivity) &&
                        !(act is StartEventActivity) &&
                        group.Activities.Where(actRef => actRef.ToId == act.Id).Count() == 0);
            }
            else
            {
                // With no group selected, Start and End events and EmptyActivity instances are
                // left out.
                filteredActivitites = Workflow.Activities.
                Where(act => !(act is EndEventActivity) &&
                    !(act is StartEventActivity) &&
                    !(act is EmptyActivity));
            }

            // The deferred Where query is evaluated here, once, as the items are added.
            foreach (Activity act in filteredActivitites)
            {
                drpWfactList.Items.Add(new ListItem(act.Name, act.Id.ToString()));
            }
           
        }

        #endregion

        #region Events

        /// <summary>
        /// Adds the selected workflow activity to the selected group. With no group selected, it
        /// only reloads both lists, which leaves the member list empty.
        /// </summary>
        protected void btnSender_Click(object sender, EventArgs e)
        {
            try
            {
                if (drpGroups.SelectedValue != string.Empty)
                {
                    // The group and the activity are looked up on the context's root, not on
                    // this.Workflow, so the change is made inside the edit context.
                    using (WorkflowEditContext context = this.DesignService.RequestEditContext(this.Workflow))
                    {
                        Workflow workflow = (Workflow)context.RootWorkflowElement;

                        //Find the Group
                        ActivityGroup group = workflow.ActivityGroups.Where(g => g.Name == drpGroups.SelectedValue).FirstOrDefault();

                        //Find the Activity
                        Guid actId = new Guid(drpWfactList.SelectedValue);
                        // When no activity is selected, the Guid parse above throws, and the
                        // general catch logs the error.
                        Activity act = workflow.GetActivity(actId);

                        //If the ActRef is already exist we won't add it again
                        if(group.Activities.Where(a => a.ToId == act.Id).FirstOrDefault() == null)
                        {
                            // A reference is added only if none with this ToId exists, so a
                            // repeated click changes nothing. After SubmitChanges, the item moves
                            // between the lists without a full reload.
                            group.Activities.Add(new ActivityReference(act.Id));

                            context.SubmitChanges();

                            drpWfactList.Items.Remove(drpWfactList.Items.FindByValue(act.Id.ToString()));
                            drpGroupActList.Items.Add(new ListItem(act.Name, act.Id.ToString()));
                        }
                    }

                    // Runs after the using block has disposed the edit context.
                    RefreshWorkflow();
                }
                else
                {
                    LoadWfactList();
                    LoadGroupActList();
                }
            }
            catch (System.ComponentModel.Design.CheckoutException cExp)
            {
                ShowError(cExp.Message);
            }
            catch (Exception exp)
            {
                // Other failures are logged only, and the lists keep their current contents.
                Util.LogError(exp, "GroupManage.aspx", "btnSender_Click()");
            }
        }

        /// <summary>
        /// Removes the selected activity from the selected group. Does nothing if no
        /// activity is selected.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {

            // Does nothing unless both a group and a member activity are selected.
            if (drpGroups.SelectedValue != string.Empty && drpGroupActList.SelectedValue != string.Empty)
            {
                //Find the Activity
                Guid activityId = new Guid(drpGroupActList.SelectedValue);

                try
                {
                    using (WorkflowEditContext context = this.DesignService.RequestEditContext(this.Workflow))
                    {
                        Workflow workflow = (Workflow)context.RootWorkflowElement;

                        //Find the Group
                        ActivityGroup group = workflow.ActivityGroups.Where(g => g.Name == drpGroups.SelectedValue).FirstOrDefault();

                        ActivityReference actRef = group.Activities.Where(a => a.ToId == activityId).FirstOrDefault();
                        // The reference is removed from the context's copy of the group, then
                        // validated and submitted.
                        group.Activities.Remove(actRef);

                        context.Validate();
                        context.SubmitChanges();

                        drpGroupActList.Items.Remove(drpGroupActList.Items.FindByValue(activityId.ToString()));
                        // The removed reference's Activity supplies the name for the item put back
                        // into the workflow list.
                        drpWfactList.Items.Add(new ListItem(actRef.Activity.Name, activityId.ToString()));
                    }

                    RefreshWorkflow();
                }
                catch (System.ComponentModel.Design.CheckoutException cExp)
                {
                    ShowError(cExp.Message);
                }
                catch (Exception exp)
                {
                    Util.LogError(exp, "GroupManage.aspx", "btnSender_Click()");
                }
            }
        }

        protected void btnNewGroup_Click(object sender, EventArgs e)
        {
            // Checks for a duplicate against this.Workflow with string.Equals, which is
            // case-sensitive, so "Sales" and "sales" count as different groups.
            bool exists = Workflow.ActivityGroups.Where(g => g.Name.Equals(this.txtGroupName.Text)).FirstOrDefault() != null;

            if (!exists)
            {
                try
                {
                    using (WorkflowEditContext context = this.DesignService.RequestEditContext(this.Workflow))
                    {
                        Workflow workflow = (Workflow)context.RootWorkflowElement;

                        ActivityGroup group = new ActivityGroup();
                        group.Name = this.txtGroupName.Text;
                        // The new group is added to the context's root workflow, so it is saved
                        // only by SubmitChanges.
                        workflow.ActivityGroups.Add(group);

                        context.Validate();
                        context.SubmitChanges();

                        this.drpGroups.Items.Add(new ListItem(group.Name, group.Name));
                        // The new group is selected, so the reloads below show an empty member
                        // list and every eligible activity.
                        this.drpGroups.SelectedValue = group.Name;
                    }

                    RefreshWorkflow();
                    LoadWfactList();
                    LoadGroupActList();
                    // The delete-group button is enabled once a group is selected.
                    btnDeleteGroup.Enabled = drpGroups.SelectedValue != string.Empty;

                    // Clean the text box from the new group name
                    this.txtGroupName.Text = string.Empty;
                }
                catch (System.ComponentModel.Design.CheckoutException cExp)
                {
                    ShowError(cExp.Message);
                }
                catch (Exception exp)
                {
                    Util.LogError(exp, "GroupManage.aspx", "btnSender_Click()");
                }
            }
            else
            {
                // Show message on the page
                StringBuilder script = new StringBuilder();
                script.Append("\n<script language='javascript'>\n<!--\n\t");
                script.AppendFormat("alert(\"{0}!\");\n", Resources.RsAlerts.GroupNameExists);
                script.Append("//-->\n</script>\n");
                // Shows the GroupNameExists text, with "!" appended, as an alert when the page
                // loads.
                Page.ClientScript.RegisterStartupScript(typeof(Page), "Unique Key Violation", script.ToString());
            }
        }

        /// <summary>
        /// Re-evaluates Enabled during PreRender, after click handlers may have changed the group
        /// selection that Page_Load checked. The CSS class follows the enabled state.
        /// </summary>
        protected void drpWfactList_PreRender(object sender, EventArgs e)
        {
            try
            {
                drpWfactList.Enabled = drpGroups.SelectedValue != string.Empty;

                if (drpWfactList.Enabled)
                {
                    drpWfactList.CssClass = "HalfSize";
                }
                else
                {
                    drpWfactList.CssClass = "clsHalfSizeDisabled";
                }
            }
            catch (Exception exp)
            {
                Util.LogError(exp, "GroupManage.aspx", "Page_Unload()");
            }
        }

        /// <summary>
        /// Rebuilds both lists for the newly selected group, and enables the delete-group button
        /// only when a real group is chosen.
        /// </summary>
        protected void drpGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadWfactList();
            LoadGroupActList();

            btnDeleteGroup.Enabled = drpGroups.SelectedValue != string.Empty;
        }

        /// <summary>
        /// Removes the selected group from the workflow. The group's activities remain in the
        /// workflow, and once the lists are reloaded they appear again in the activity list.
        /// </summary>
        protected void btnDeleteGroup_Click(object sender, EventArgs e)
        {
            try
            {
                if (drpGroups.SelectedValue != string.Empty)
                {
                    using (WorkflowEditContext context = this.DesignService.RequestEditContext(this.Workflow))
                    {
                        Workflow workflow = (Workflow)context.RootWorkflowElement;

                        //Find the Group
                        ActivityGroup group = workflow.ActivityGroups.Where(g => g.Name == drpGroups.SelectedValue).FirstOrDefault();

                        // The group is found by name on the context's root and removed there
                        // before validation and submit.
                        workflow.ActivityGroups.Remove(group);

                        context.Validate();
                        context.SubmitChanges();

                        drpGroups.Items.Remove(drpGroups.Items.FindByValue(group.Name));
                        // An empty value selects the leading blank item, so the reloads below
                        // behave as if no group is selected.
                        drpGroups.SelectedValue = string.Empty;
                    }

                    RefreshWorkflow();
                    LoadWfactList();
                    LoadGroupActList();
                }

                // Runs even when no group was selected, which keeps the button disabled in that
                // case.
                btnDeleteGroup.Enabled = drpGroups.SelectedValue != string.Empty;

            }
            catch (System.ComponentModel.Design.CheckoutException cExp)
            {
                ShowError(cExp.Message);
            }
            catch (Exception exp)
            {
                // Besides logging the error, a startup alert with the FailedDeleteGroup text tells
                // the user the deletion failed.
                Util.LogError(exp, "GroupManage.aspx", "btnDeleteGroup_Click()");

                StringBuilder script = new StringBuilder();
                script.Append("\n<script language='javascript'>\n<!--\n\t");
                script.AppendFormat("alert(\"{0}\");\n", Resources.RsAlerts.FailedDeleteGroup);
                script.Append("//-->\n</script>\n");
                Page.ClientScript.RegisterStartupScript(typeof(Page), "Failed to delete the group", script.ToString());
            }
        }
        #endregion
    }
}

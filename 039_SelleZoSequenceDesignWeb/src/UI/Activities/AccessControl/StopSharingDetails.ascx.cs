/*
 * Edits which sharing activity a stop-sharing activity ends. The target is either picked from a
 * drop-down of the workflow's sharing activities or given as a dynamic expression, typed or built
 * in a modal expression wizard. OnPreRender loads the controls from the activity only once,
 * guarded by Initialized. On every render it then enables the input and required validator of the
 * chosen mode and disables the other mode's. SaveTo clears both target fields and writes back only
 * the one for the chosen mode, and switching the radio buttons clears both inputs.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ActivityModel;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Security.AccessControl.Activities;

namespace SelleZo.Sequence.Design.Web.UI.Activities.AccessControl
{
    public partial class StopSharingDetails : ActivityDesignerView
    {
        #region Properties

        private StopSharingActivity StopSharing
        {
            // The cast throws if the hosted element is not a StopSharingActivity.
            get { return (StopSharingActivity)Host.WorkflowElement; }
        }

        #endregion

        #region Methods

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The wizard writes its result straight into the DynamicExpression box on the client.
            // Empty expressions are not rejected while editing, and validation happens when the
            // wizard closes.
            var options = new WorkflowExpressionWizardOptions(this, StopSharing.Workflow, StopSharing)
                              {
                                  PageTitle = "Set Stop Sharing Activity Wizard",
                                  WizardTitle = "Set Sharing Activity",
                                  ClientValueControl = DynamicExpression.ClientID,
                                  ExpressionFormat = SqExpressionFormat.Object,
                                  ExpressionType = TypeCode.Int64,
                                  ValidateEmptyExpression = false,
                                  ValidateOnClose = true,
                              };

            DynamicExpressionButton.OnClientClick = UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(Page), options);
            if (!Initialized)
            {
                // Only SharingActivity instances are offered, sorted by name.
                var sharingActivities = StopSharing.Workflow.Activities.Where(a => a is SharingActivity).OrderBy(a => a.Name);
                SharingActiviesDropDownList.DataSource = sharingActivities;
                SharingActiviesDropDownList.DataBind();
                // The blank item is inserted after DataBind, otherwise binding would replace it.
                // Because it is selected by default, no target is selected until the user picks
                // one.
                SharingActiviesDropDownList.Items.Insert(0, new ListItem(String.Empty, string.Empty) { Selected = true });
                // A stored expression takes precedence over a stored reference when choosing the
                // initial mode.
                if (StopSharing.SharingActivityExpression != null)
                {
                    SetDynamicRadioButton.Checked = true;
                    DynamicExpression.Text = StopSharing.SharingActivityExpression.ToString();
                }
                else
                {
                    SetFromListRadioButton.Checked = true;
                    if (StopSharing.SharingActivity != null)
                    {
                        // The reference is matched to a list item by its ToId.
                        UIExtensions.TrySetSelectedValue(SharingActiviesDropDownList, StopSharing.SharingActivity.ToId.ToString());
                    }
                }
                Initialized = true;
            }

            // This runs on every render, so a postback radio change toggles the enabled inputs and
            // validators at once.
            if (SetFromListRadioButton.Checked)
            {
                SharingActiviesDropDownList.Enabled = true;
                DynamicExpression.Enabled = false;
                DynamicExpressionButton.Enabled = false;
                RequiredSharingActivies.Enabled = true;
                RequiredDynamicExpression.Enabled = false;
            }
            else
            {
                SharingActiviesDropDownList.Enabled = false;
                DynamicExpression.Enabled = true;
                DynamicExpressionButton.Enabled = true;
                RequiredSharingActivies.Enabled = false;
                RequiredDynamicExpression.Enabled = true;
            }
        }

        #region Overrides of ActivityDesignerView
        public override void SaveTo(SelleZo.Sequence.Activity workflowElement)
        {
            base.SaveTo(workflowElement);
            var activityAccessControl = workflowElement as StopSharingActivity;
            if (activityAccessControl != null)
            {
                // Both targets are reset first, so switching modes never leaves a stale value from
                // the other mode.
                if (activityAccessControl.SharingActivity != null)
                {
                    activityAccessControl.SharingActivity = null;
                }
                activityAccessControl.SharingActivityExpression = null;
                // List mode with the blank item selected, or expression mode with empty text,
                // saves no target at all. For example, choosing "Dynamic" with an empty box leaves
                // both SharingActivity and SharingActivityExpression null.
                if (SetFromListRadioButton.Checked)
                {
                    if (!string.IsNullOrEmpty(SharingActiviesDropDownList.SelectedValue))
                    {
                        activityAccessControl.SharingActivity = new ActivityReference(SharingActiviesDropDownList.SelectedValue);
                    }
                }
                else if (DynamicExpression.Text != string.Empty)
                {
                    activityAccessControl.SharingActivityExpression = SqExpression.Object(DynamicExpression.Text);
                }
            }
        }
        #endregion

        protected void OnStopSharingCheckedChanged(object sender, EventArgs e)
        {
            // Clearing both inputs on a mode switch means the value from the abandoned mode is not
            // kept.
            SharingActiviesDropDownList.SelectedValue = String.Empty;
            DynamicExpression.Text = string.Empty;
        }

        #endregion
    }
}

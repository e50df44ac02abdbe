/*
 * Popup window settings for opening the if/else condition wizard on one activity. The internal
 * constructor builds the wizard URL from the activity's workflow id and its own id, then fixes the
 * window at 850 by 650 pixels, centred, scrollable and resizable, with no toolbar, location bar,
 * directories or status bar. The public constructor only adds an empty query string.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Activities.IfElse
{
    [Serializable]
    public class IfElseActivityBreEditorOpenWindowOptions : OpenWindowOptions
    {
        #region Constructors

        public IfElseActivityBreEditorOpenWindowOptions(Activity activity, Control owner)
            : this(activity, owner, string.Empty)
        {
        }

        internal IfElseActivityBreEditorOpenWindowOptions(Activity activity, Control owner, string query)
            : base(owner, query)
        {
            // The activity must belong to a workflow, because activity.Workflow.Id is read here;
            // both ids go into the query string in their default Guid form.
            this.Url = string.Format("~/Modules/Workflow/Wizard/ConditionWizard/IfElseActivityWizard.aspx?workflowId={0}&activityId={1}", activity.Workflow.Id, activity.Id);

            this.Width = Unit.Pixel(850);
            this.Height = Unit.Pixel(650);
            this.Center = true;
            this.ShowToolBar = false;
            this.ShowLocation = false;
            this.ShowDirectories = false;
            this.ShowStatusBar = false;
            this.Scrollable = true;
            this.Resizable = true;
            this.CopyHistory = false;
        }

        #endregion
    }
}

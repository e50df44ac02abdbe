/*
 * Configures the popup that shows the due date wizard. It is a centered, resizable, scrollable
 * window of 500 by 240 pixels with the browser toolbar, location, directory and status bars
 * hidden. It opens the wizard page with the activity's workflow id and activity id in the query
 * string.
 */
using SelleZo.Sequence.Design.Web.UI;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design;
using System.Globalization;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask
{
    /// <summary>
    /// Provides options to display the Due Date wizard dialog.
    /// </summary>
    public class DueDateWizardOptions : OpenWindowOptions
    {
        /// <summary>
        /// Passes an empty extra query to the base window options.
        /// </summary>
        public DueDateWizardOptions(SelleZo.Sequence.Activity activity, Control owner)
            : this(activity, owner, string.Empty)
        {
        }

        internal DueDateWizardOptions(SelleZo.Sequence.Activity activity, Control owner, string query)
            : base(owner, query)
        {
            // The invariant culture makes the ids format the same way whatever the server's
            // culture is.
            this.Url = string.Format(CultureInfo.InvariantCulture, "~/Web/UI/HotOperations/Activities/DynamicTask/DueDateWizard.aspx?workflowId={0}&activityId={1}", activity.Workflow.Id, activity.Id);
            this.Width = Unit.Pixel(500);
            this.Height = Unit.Pixel(240);
            this.Center = true;
            this.ShowToolBar = false;
            this.ShowLocation = false;
            this.ShowDirectories = false;
            this.ShowStatusBar = false;
            this.Scrollable = true;
            this.Resizable = true;
            this.CopyHistory = false;
        }
    }
}

/*
 * Describes an 800 by 600 pixel popup window, centred, scrollable and resizable, with the toolbar,
 * location bar, directories and status bar hidden. The window opens the activity wizard page for
 * one activity, with job details requested.
 */
namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
    using System;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Jobs.Design;

    public class JobListenerActivityJobNameWizardOptions : OpenWindowOptions
    {
        /// <summary>
        /// Delegates to the internal overload with an empty query string.
        /// </summary>
        public JobListenerActivityJobNameWizardOptions(SelleZo.Sequence.Activity activity, System.Web.UI.Control owner)
            : this(activity, owner, String.Empty)
        {
        }

        internal JobListenerActivityJobNameWizardOptions(SelleZo.Sequence.Activity activity, System.Web.UI.Control owner, string query)
            : base(owner)
        {
            this.Url = "~/Web/UI/Activities/ActivityWizard.aspx";
            this.Width = System.Web.UI.WebControls.Unit.Pixel(800);
            this.Height = System.Web.UI.WebControls.Unit.Pixel(600);
            this.Center = true;
            this.ShowToolBar = false;
            this.ShowLocation = false;
            this.ShowDirectories = false;
            this.ShowStatusBar = false;
            this.Scrollable = true;
            this.Resizable = true;
            this.CopyHistory = false;
            // The query string carries the job details flag and the ids of the activity's workflow
            // and of the activity itself. The activity's Workflow must be non-null, or reading its
            // Id throws.
            this.QueryString["jobdetails"] = "1";
            this.QueryString["workflowId"] = activity.Workflow.Id.ToString();
            this.QueryString["activityId"] = activity.Id.ToString();
        }
    }
}

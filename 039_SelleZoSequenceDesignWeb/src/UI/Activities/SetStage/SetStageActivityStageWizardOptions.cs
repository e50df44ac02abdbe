using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SetStage
{
    /// <summary>
    /// Class that specifies the view to be show on the popup
    /// window for a specific activity type.
    /// it is necessary to open a popup to access activity specific configuration.
    /// </summary>
    public class SetStageActivityStageWizardOptions : OpenWindowOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetStageActivityStageWizardOptions" /> class.
        /// </summary>
        /// <param name="activity">Instance of the activity to process.</param>
        /// <param name="owner">Instance of the control to handle the response of the child window.</param>
        public SetStageActivityStageWizardOptions(Activity activity, Control owner)
            : this(activity, owner, string.Empty)
        {
        }

        /// <summary>
        /// Opens the shared activity wizard page in details mode for this activity. The query
        /// argument is not used by this constructor.
        /// </summary>
        internal SetStageActivityStageWizardOptions(Activity activity, Control owner, string query)
            : base(owner)
        {
            // Popup window is 800 by 600 pixels, centred, resizable and scrollable, with the
            // browser toolbar, location and status bars hidden.
            Url = "~/Web/UI/Activities/ActivityWizard.aspx";
            Width = Unit.Pixel(800);
            Height = Unit.Pixel(600);
            Center = true;
            ShowToolBar = false;
            ShowLocation = false;
            ShowDirectories = false;
            ShowStatusBar = false;
            Scrollable = true;
            Resizable = true;
            CopyHistory = false;
            QueryString["details"] = "1";
            // The wizard page finds the activity from these two ids, so both must be set.
            QueryString["workflowId"] = activity.Workflow.Id.ToString();
            QueryString["activityId"] = activity.Id.ToString();
        }
    }
}

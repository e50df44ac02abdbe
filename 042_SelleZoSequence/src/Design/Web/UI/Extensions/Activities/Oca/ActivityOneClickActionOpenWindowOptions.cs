/*
 * Sets up the pop-up window for the one-click-action wizard of a given activity: a centred window
 * of 785 by 650 pixels, scrollable and resizable, with browser chrome hidden. The page URL carries
 * the activity's workflow id and activity id so the wizard can find the activity.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Oca
{
    public class ActivityOneClickActionOpenWindowOptions : OpenWindowOptions
    {
        /// <summary>
        /// The public constructor passes an empty extra query to the internal one.
        /// </summary>
        public ActivityOneClickActionOpenWindowOptions(Activity activity, Control owner)
            : this(activity, owner, string.Empty)
        {            
        }

        internal ActivityOneClickActionOpenWindowOptions(Activity activity, Control owner, string query)
            : base(owner, query)
        {
            // The workflow id and activity id are written into the query string with their default
            // string formatting.
            Url = string.Format("~/Web/UI/Extensions/Activities/Oca/OneClickActionWizard.aspx?workflowId={0}&activityId={1}",
                     activity.Workflow.Id, activity.Id);
            this.Width = Unit.Pixel(785);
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
    }
}

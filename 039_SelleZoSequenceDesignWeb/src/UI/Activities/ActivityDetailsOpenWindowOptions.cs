/*
 * Builds the window options that open the activity wizard page in a popup. The popup is 800 by 600
 * pixels, centred, scrollable and resizable, with no toolbar, location bar, directories or status
 * bar. The workflow and activity ids go into the query string. DetailsPageIndex has no backing
 * field and lives only in the query string under the details key.
 */
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Diagrams;

namespace SelleZo.Sequence.Design.Web.UI.Activities
{
    public class ActivityDetailsOpenWindowOptions : OpenWindowOptions
    {
        public const string DetailsPageIndexKey = "details";

        public ActivityDetailsOpenWindowOptions(Sequence.Activity activity, Control owner) :
            this(activity, owner, string.Empty)
        {
        }

        internal ActivityDetailsOpenWindowOptions(Sequence.Activity activity, Control owner, string query) :
            base(owner, query)
        {
            this.Url = "~/Web/UI/Activities/ActivityWizard.aspx";
            this.Width = Unit.Pixel(800);
            this.Height = Unit.Pixel(600);
            this.Center = true;
            this.ShowToolBar = false;
            this.ShowLocation = false;
            this.ShowDirectories = false;
            this.ShowStatusBar = false;
            this.Scrollable = true;
            this.Resizable = true;
            this.CopyHistory = false;

            // Both ids are written as Guid strings, so the wizard page can find the workflow and
            // the activity from the URL alone.
            this.QueryString["workflowId"] = activity.Workflow.Id.ToString();
            this.QueryString["activityId"] = activity.Id.ToString();
            this.DetailsPageIndex = -1;
        }

        public int DetailsPageIndex
        {
            get
            {
                int index = -1;
                int.TryParse(this.QueryString[DetailsPageIndexKey], out index);
                return index;
            }
            set
            {
                // Written with the invariant culture so the query value parses the same way
                // whatever the server culture is.
                this.QueryString[DetailsPageIndexKey] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}

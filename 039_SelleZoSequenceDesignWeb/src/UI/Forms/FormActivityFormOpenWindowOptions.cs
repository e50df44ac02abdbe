using System.Web;
using SelleZo.Sequence.Activities;

using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	/// <summary>
	/// Provides options for popup windows.
	/// </summary>
	public class FormActivityFormOpenWindowOptions : OpenWindowOptions
	{
		/// <summary>
		/// Creates a new instance of the <see cref="FormActivityFormOpenWindowOptions"/> class that points to a Url with the specified owner.
		/// </summary>
		public FormActivityFormOpenWindowOptions(FormActivity activity, Control owner)
			: this(activity, owner, string.Empty)
		{
		}

		internal FormActivityFormOpenWindowOptions(FormActivity activity, Control owner, string query)
			: base(owner, query)
		{
			// The form id comes from FormRef.ToId, so the activity must have a form reference set
			// or this line throws.
			this.Url = string.Format("~/Modules/Workflow/Wizard/FormEditor/duplicateform.aspx?workflowId={0}&activityId={1}&formId={2}", activity.Workflow.Id, activity.Id, activity.FormRef.ToId);

            // Fixed 800 by 600 window, centred, with browser chrome hidden but scrolling and
            // resizing allowed; it opens non-modal.
            Width = Unit.Pixel(800);
            Height = Unit.Pixel(600);

            Center = true;
            ShowToolBar = false;
            ShowLocation = false;
            ShowDirectories = false;
            ShowStatusBar = false;

            this.Scrollable = true;
            this.Resizable = true;
            CopyHistory = false;
            IsModal = false;
            UsingModalOpener = false;
		}

	}
}

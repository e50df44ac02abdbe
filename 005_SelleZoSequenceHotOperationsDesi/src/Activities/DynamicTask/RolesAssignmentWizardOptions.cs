using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Programmability;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask
{
	/// <summary>
	/// Defines parameters displayed on browser window.
	/// </summary>
	public class RolesAssignmentWizardOptions : OpenWindowOptions
	{
		/// <summary>
		/// Initialize a new instance of <code>RolesAssignmentWizardOptions</code> class.
		/// </summary>
		/// <param name="activity">Target activity.</param>
		/// <param name="owner">Control displaying activity wizard.</param>
		public RolesAssignmentWizardOptions(Activity activity, Control owner)
			: this(activity, owner, string.Empty)
		{
		}

		/// <summary>
		/// Initialize a new instance of <code>RolesAssignmentWizardOptions</code> class.
		/// </summary>
		/// <param name="activity">Target activity.</param>
		/// <param name="owner">Control displaying activity wizard.</param>
		/// <param name="query">Additional query string parameters.</param>
		internal RolesAssignmentWizardOptions(Activity activity, Control owner, string query)
			: base(owner)
		{
			// This opens the dynamic task wizard, not a separate page; SelectedTab=1 makes it
			// start on the second tab.
			Url = string.Format(CultureInfo.InvariantCulture, "~/Web/UI/HotOperations/Activities/DynamicTask/DynamicTaskActivityWizard.aspx?workflowId={0}&activityId={1}&SelectedTab=1",
								activity.Workflow.Id, activity.Id);

			// The size matches the dynamic task wizard window, 825 by 640 pixels.
			Width = Unit.Pixel(825);
			Height = Unit.Pixel(640);

			Center = true;
			ShowToolBar = false;
			ShowLocation = false;
			ShowDirectories = false;
			ShowStatusBar = false;

			Scrollable = true;
			Resizable = true;
			CopyHistory = false;
		}
	}
}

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
	public class DynamicTaskActivityWizardOptions : OpenWindowOptions
	{
		/// <summary>
		/// Initialize a new instance of <code>DynamicTaskActivityWizardOptions</code> class.
		/// </summary>
		/// <param name="activity">Target activity.</param>
		/// <param name="owner">Control displaying activity wizard.</param>
		public DynamicTaskActivityWizardOptions(Activity activity, Control owner)
			: this(activity, owner, string.Empty)
		{
		}

		/// <summary>
		/// Initialize a new instance of <code>DynamicTaskActivityWizardOptions</code> class.
		/// </summary>
		/// <param name="activity">Target activity.</param>
		/// <param name="owner">Control displaying activity wizard.</param>
		/// <param name="query">Additional query string parameters.</param>
		internal DynamicTaskActivityWizardOptions(Activity activity, Control owner, string query)
			: base(owner, query)
		{
			// Ids are formatted with the invariant culture so the query string does not depend on
			// the server's locale.
			Url = string.Format(CultureInfo.InvariantCulture, "~/Web/UI/HotOperations/Activities/DynamicTask/DynamicTaskActivityWizard.aspx?workflowId={0}&activityId={1}",
							activity.Workflow.Id, activity.Id);

			// The popup opens at a fixed 825 by 640 pixels, centred, with browser chrome hidden.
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

/*
 * Carries delete-dialog settings in a query string. The owner-side constructor fixes the page URL,
 * dialog size and flags and sets the ids for the call. The page rebuilds the options from its own
 * request query to read those ids back.
 */
using SelleZo.Sequence.Design.Web.UI;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Analytics.Design
{
	/// <summary>
	/// Exposes settings of the dashboard delete dialog.
	/// </summary>
	public sealed class DashboardDeleteWizardOptions : ShowModalDialogOptions {

		const string dashboardIdKey = "dashboardId";

		internal DashboardDeleteWizardOptions(Control owner)
			: base(owner)
		{
            this.Url = "~/Web/UI/Analytics/DashboardDeleteWizard.aspx";
			this.Height = Unit.Pixel(300);
			this.Width = Unit.Pixel(400);
			this.ShowStatusBar = false;
			this.CancelPostBack = false;
			this.Scrollable = false;
		}

		public DashboardDeleteWizardOptions(Control owner, string query)
			: base(owner, query)
		{ }

		/// <summary>
		/// Setting Guid.Empty removes the key rather than storing it, so an empty id round-trips as
		/// an absent key.
		/// </summary>
		internal Guid DashboardId {
			get {
				Guid dashboardId = Guid.Empty;
				GuidUtil.TryParse(QueryString[dashboardIdKey], out dashboardId);
				return dashboardId;
			}
			set {
				if (value != Guid.Empty) {
					QueryString[dashboardIdKey] = value.ToString();
				} else {
					QueryString.Remove(dashboardIdKey);
				}
			}
		}

		/// <summary>
		/// Same scheme as DashboardId under the literal key "WorkflowSpaceId", which must match
		/// what the owner writes.
		/// </summary>
		internal Guid WorkflowSpaceId { 
			get 
			{
				Guid spaceId = Guid.Empty;
				GuidUtil.TryParse(QueryString["WorkflowSpaceId"], out spaceId);
				return spaceId; 
			}
			set 
			{
				if (value != Guid.Empty)
				{
					QueryString["WorkflowSpaceId"] = value.ToString();
				}
				else
				{
					QueryString.Remove("WorkflowSpaceId");
				}
			}
		}
	}
}

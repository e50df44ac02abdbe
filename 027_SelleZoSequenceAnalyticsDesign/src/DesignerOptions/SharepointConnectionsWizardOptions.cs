/*
 * Dialog options for the connections manager: the one-argument constructor sets its URL and a 530
 * by 460 window, and the query-string form rebuilds the options inside the manager page to read
 * the passed connection id.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;


namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	/// <summary>
	/// Provides information for the SharePoint connections manager dialog window.
	/// </summary>
	public class SharepointConnectionsWizardOptions : ShowModalDialogOptions
	{
		#region Constructors
		internal SharepointConnectionsWizardOptions(Control owner)
			: base(owner)
		{
            base.Url = "~/Web/UI/Analytics/DesignerOptions/SharepointConnectionsManager.aspx";
            this.Width = Unit.Pixel(530);
            this.Height = Unit.Pixel(460);
			this.ShowStatusBar = false;
			this.Scrollable = false;
		}
		internal SharepointConnectionsWizardOptions(Control owner, string query)
			: base(owner, query)
		{ }
		#endregion

		#region Properties
		internal Guid ConnectionId
		{
			get
			{
				// A null or empty Value gives Guid.Empty; any other text goes to the Guid
				// constructor, which throws FormatException if it is not a valid Guid.
				return !string.IsNullOrEmpty(this.Value) ? new Guid(this.Value) : Guid.Empty;
			}
		}
		#endregion
	}
}

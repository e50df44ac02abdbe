/*
 * Dialog options for the single-connection wizard. The one-argument constructor sets the page URL
 * and a fixed 540 by 400 window for opening it. The query-string constructor rebuilds the options
 * inside the wizard page so it can read IsNew and ConnectionId.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;


namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	/// <summary>
	/// Provides information for the SharePoint connection wizard dialog window.
	/// </summary>
	public class SharepointConnectionWizardOptions : ShowModalDialogOptions
	{
		#region Constants
		internal const string IsNewKey = "isNew";
		#endregion

		#region Constructors
		internal SharepointConnectionWizardOptions(Control owner)
			: base(owner)
		{
			base.Url = "~/Web/UI/Analytics/DesignerOptions/SharepointConnectionWizard.aspx";
			base.Width = Unit.Pixel(540);
			base.Height = Unit.Pixel(400);
			base.Scrollable = false;
			base.ShowStatusBar = false;
			base.CancelPostBack = false;
		}
		internal SharepointConnectionWizardOptions(Control owner, string query)
			: base(owner, query)
		{ }
		#endregion

		#region Properties
		internal Guid ConnectionId
		{
			get 
			{
				Guid guid; 
				// The success flag is ignored, so the result is whatever TryParse leaves in guid
				// when Value is not a valid Guid.
				GuidUtil.TryParse(this.Value, out guid);
				return guid;
			}
		}
		internal bool IsNew
		{
			get
			{
				// Only the exact value "1" means new; the setter removes the key rather than
				// writing another value.
				return this.QueryString[IsNewKey] == "1";
			}
			set
			{
				if (value)
					this.QueryString[IsNewKey] = "1";
				else
					this.QueryString.Remove(IsNewKey);
			}
		}
		#endregion
	}
}

using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Studio.CustomError
{
	/// <summary>
	/// Summary description for RequestLengthError.
	/// </summary>
	public class RequestLengthError : System.Web.UI.Page
	{
        /// <summary>
        /// Every label named here must exist in the markup; lblMoreDetails is only on this page.
        /// </summary>
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected HtmlControl				HtmlTag;
        protected System.Web.UI.HtmlControls.HtmlForm Form2;
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label lblSubTitle;
        protected System.Web.UI.WebControls.Label lblDetailsTitle;
        protected System.Web.UI.WebControls.Label lblDetails;
		protected System.Web.UI.WebControls.Label lblMoreDetails;

		/// <summary>
		/// Fills the page's labels and sets the text direction.
		/// </summary>
		/// <param name="e">
		/// A EventArgs object contains the event data.
		/// </param>
		protected override void OnLoad(EventArgs e)
		{
            lblTitle.Text = Resources.RsText.SequenceEncountersProblemsDisplayingPage;
            lblSubTitle.Text = Resources.RsText.TryAgainOrContactAdministrator;
            lblDetailsTitle.Text = Resources.RsText.ErrorDetails;
            // Both detail texts come from resources, so this page shows no information from the
            // failed request itself.
            lblDetails.Text = Resources.RsText.FileSizeExceededMaximumLength;
            lblMoreDetails.Text = Resources.RsText.FileSizeExceededMaximumLengthDetailed;
            HtmlTag.Attributes["dir"] = GlobalizationInfo.Current.UICulture.TextInfo.IsRightToLeft ? "rtl" : "ltr";
		}
	}
}

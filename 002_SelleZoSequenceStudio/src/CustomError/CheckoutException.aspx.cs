using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Studio.CustomError
{
	/// <summary>
	/// Page shown when a checkout operation fails.
	/// </summary>
	public class CheckoutExceptionPage : System.Web.UI.Page
	{
        /// <summary>
        /// These fields are bound by name to controls in the page markup, so renaming one here
        /// without renaming it there leaves it null at load time.
        /// </summary>
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected HtmlControl				HtmlTag;
        protected System.Web.UI.HtmlControls.HtmlForm Form2;
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label lblSubTitle;
        protected System.Web.UI.WebControls.Label lblDetailsTitle;
        protected System.Web.UI.WebControls.Label lblDetails;
	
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
            HtmlTag.Attributes["dir"] = GlobalizationInfo.Current.UICulture.TextInfo.IsRightToLeft ? "rtl" : "ltr";

			// The message comes from the query string or form, so it is HTML-encoded before being
			// shown; a missing parameter leaves the label empty.
			lblDetails.Text = Server.HtmlEncode(Request["message"]);
		}
	}
}

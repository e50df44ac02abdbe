using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Studio.CustomError
{
	/// <summary>
	/// Page shown when a security error occurs.
	/// </summary>
	public class Security_Error : System.Web.UI.Page
	{
        /// <summary>
        /// Only a title, a subtitle and a details heading are filled; this page shows no error
        /// details.
        /// </summary>
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected HtmlControl				HtmlTag;
        protected System.Web.UI.HtmlControls.HtmlForm Form2;
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label lblSubTitle;
		protected System.Web.UI.WebControls.Label lblDetailsTitle;
	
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
            // Text direction follows the current UI culture, so right-to-left languages render
            // mirrored.
            HtmlTag.Attributes["dir"] = GlobalizationInfo.Current.UICulture.TextInfo.IsRightToLeft ? "rtl" : "ltr";
		}
	}
}

/*
 * Shows a license-violation page whose message depends on the Exceeds, Number and Allow query
 * values, logs the known violation kinds with their counts, and then abandons the session. The
 * labels and the text direction are filled before the switch, so every branch shows the same
 * title, subtitle and heading.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Studio.CustomError
{
	/// <summary>
	/// Summary description for LicenseValidationError.
	/// </summary>
	public class LicenseValidationError : System.Web.UI.Page
	{
        // Declared as the base HtmlControl: Mono's System.Web has no HtmlElement (.NET 4's <html runat="server">).
        protected HtmlControl				HtmlTag;
        /// <summary>
        /// These fields are bound by name to controls in the page markup, so each name must match a
        /// control ID there.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm Form2;
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label lblSubTitle;
        protected System.Web.UI.WebControls.Label lblDetailsTitle;
        protected System.Web.UI.WebControls.Label lblDetails;
	
		/// <summary>
		/// Shows and logs the license violation, then abandons the session.
		/// </summary>
		/// <param name="e">
		/// A EventArgs object contains the event data.
		/// </param>
		protected override void OnLoad(EventArgs e)
		{
            lblTitle.Text = Resources.RsText.SequenceEncountersProblemsDisplayingPage;
            lblSubTitle.Text = Resources.RsText.TryAgainOrContactAdministrator;
            lblDetailsTitle.Text = Resources.RsText.ErrorDetails;
            // Right-to-left UI cultures get dir="rtl" on the html element; all others get "ltr".
            HtmlTag.Attributes["dir"] = GlobalizationInfo.Current.UICulture.TextInfo.IsRightToLeft ? "rtl" : "ltr";
			string exceeds = Request["Exceeds"];
			string number = Request["Number"];
			string allow = Request["Allow"];

			// A missing Exceeds value is null and falls to the default branch, as does any value
			// other than the three names.
			switch (exceeds)
			{
				case "Users":
					lblDetails.Text = "Your application have exceeded the maximum number of active users allowed by the license.";
					Util.LogError( string.Format("Your application have exceeded the maximum number of active users allowed by the license. "
												+ "Number of active users in the application: {0}. Number of active users allowed by the license: {1}.", number, allow) );
					break;
				case "Developers":
					lblDetails.Text = "Your application have exceeded the maximum number of active developers allowed by the license.";
					Util.LogError( string.Format("Your application have exceeded the maximum number of active developers allowed by the license. "
												+ "Number of active developers in the application: {0}. Number of active developers allowed by the license: {1}.", number, allow) );
					break;
				case "WorkflowSpaces":
					lblDetails.Text = "Your application have exceeded the maximum number of workflow spaces allowed by the license.";
					// {2} is Environment.NewLine, so with Number=5 and Allow=3 the logged text
					// puts the counts 5 and 3 on separate lines.
					Util.LogError( string.Format("Your application have exceeded the maximum number of workflow spaces allowed by the license."
												+ "{2}Number of workflow spaces in the application: {0}"
												+ "{2}.Number of workflow spaces allowed by the license: {1}"
												+ "{2}.", number, allow, Environment.NewLine) );
					break;
				default:
					// Only this branch echoes request text; it is HTML-encoded so it shows as
					// text, while the literal <br> tags stay markup. Nothing is logged here.
					lblDetails.Text = "License validation failed.<br>The following error was thrown:<br>" + Server.HtmlEncode(exceeds);
					break;
			}
			// Runs after every branch, ending the user's session whatever the violation.
			Session.Abandon();
        }
	}
}

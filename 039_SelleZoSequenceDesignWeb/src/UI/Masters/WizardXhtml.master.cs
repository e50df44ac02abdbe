namespace SelleZo.Sequence.Design.Web.UI.Masters
{
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;

	/// <summary>
	/// An XHTML master page for wizard pages.
	/// </summary>
	public class WizardXhtml : System.Web.UI.MasterPage
	{
		/// <summary>
		/// A content placholder for the document type in the wizard master page.
		/// </summary>
		protected global::System.Web.UI.WebControls.ContentPlaceHolder dt;

		/// <summary>
		/// A content placeholder for the wizard header.
		/// </summary>
		protected global::System.Web.UI.WebControls.ContentPlaceHolder wh;

		/// <summary>
		/// The wizard form.
		/// </summary>
		protected global::System.Web.UI.HtmlControls.HtmlForm WizardForm;

		/// <summary>
		/// A content placeholder for script managers.
		/// </summary>
		protected global::System.Web.UI.WebControls.ContentPlaceHolder sm;

		/// <summary>
		/// The page script manager.
		/// </summary>
		protected global::System.Web.UI.ScriptManager PageScriptManager;
		
		/// <summary>
		/// A content placeholder for the wizard screen in the master page.
		/// </summary>
		protected global::System.Web.UI.WebControls.ContentPlaceHolder wc;
	}
}

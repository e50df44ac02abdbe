namespace SelleZo.Sequence.Design.Web.UI.Masters
{
	using System;


	/// <summary>
	/// A master page for component designer pages.
	/// </summary>
	public class ComponentDesigner : System.Web.UI.MasterPage
	{
		#region Fields

		/// <summary>
		/// The head content placeholder.
		/// </summary>
		protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

		/// <summary>
		/// The page form.
		/// </summary>
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;

		/// <summary>
		/// The top content placeholder.
		/// </summary>
		protected global::System.Web.UI.WebControls.ContentPlaceHolder topPh;

		/// <summary>
		/// The main content placeholder.
		/// </summary>
		protected global::System.Web.UI.WebControls.ContentPlaceHolder mainPh;

		#endregion

		#region Events

		/// <summary>
		/// Called when the page is initiated and the elements are loaded.
		/// </summary>
		/// <param name="sender">The object which raised the event.</param>
		/// <param name="e">The event parameters.</param>
		protected void Page_Load(object sender, EventArgs e)
		{
		}

		#endregion Events
	}
}

namespace SelleZo.Sequence.Design.Web.UI.Masters
{
	using System;

	using SelleZo.Sequence.Configuration;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Web.Security;

	/// <summary>
	/// Sequence Master page.
	/// </summary>
	public class ObsMaster : System.Web.UI.MasterPage
	{
		#region Fields

		/// <summary>
		/// Gets or sets the header content placeholder.
		/// </summary>
		protected global::System.Web.UI.WebControls.ContentPlaceHolder header;

		/// <summary>
		/// Gets or sets the body HTML control.
		/// </summary>
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;

		/// <summary>
		/// Gets or sets the form 1 HTML control.
		/// </summary>
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;

		/// <summary>
		/// Gets or sets the SelleZo Rad Web UI script manager.
		/// </summary>
		protected SelleZo.Rad.Web.UI.RadScriptManager ScriptManager;

		/// <summary>
		/// Gets or sets the table title label.
		/// </summary>
		protected global::System.Web.UI.WebControls.Label TableTitleLabel;

		/// <summary>
		/// Gets or sets the help link button.
		/// </summary>
		protected SelleZo.Sequence.Design.Web.UI.WebControls.HelpLinkButton helpLinkButton;

		/// <summary>
		/// Gets or sets the content place holder.
		/// </summary>
		protected global::System.Web.UI.WebControls.ContentPlaceHolder content;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the table title label text.
		/// </summary>
		/// <value>
		/// The table title string.
		/// </value>
		public string PageTitle
		{
			get
			{
				return this.TableTitleLabel.Text;
			}

			set
			{
				// The title is HTML-encoded on set, so the getter returns the encoded text, not
				// the original value.
				this.TableTitleLabel.Text = AntiXss.HtmlEncode(value);
			}
		}

		#endregion

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs"/> object that contains the event data.</param>
		/// <remarks>
		/// <para>
		/// Check for the current user language from personalization.
		/// </para>
		/// </remarks>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The current user's personalization decides direction; a right-to-left user gets the
			// "rtl" body class.
			if (!WorkflowRuntime.Engine.GetCurrentUser().CurrentUserInfo.Ltr)
			{
				// This replaces any class already set on the body element.
				body.Attributes["class"] = "rtl";
			}
		}
	}
}

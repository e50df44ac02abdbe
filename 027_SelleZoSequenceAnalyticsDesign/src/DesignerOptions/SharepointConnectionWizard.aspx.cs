/*
 * Hosts the connection editor in a modal dialog. On the first request it reads from the query
 * string whether a new connection is wanted or which existing one to load, and hands that to the
 * editor. OK saves through the editor and replies with a small script page that returns the
 * connection id to the opener and closes the dialog; Cancel closes it without a return value.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;


namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
	public partial class SharepointConnectionWizard : SystemDefinitionObjectWizard
	{
		#region Fields
		SharepointConnectionWizardOptions options;
		#endregion

		#region Properties
		SharepointConnectionWizardOptions Options
		{
			get 
			{
				if (this.options == null)
				{
					// Built from the request's query string, so IsNew and ConnectionId reflect the
					// URL the dialog was opened with.
					this.options = new SharepointConnectionWizardOptions(this, Request.Url.Query);
				}
				return this.options;
			}
		}
		SharepointConnectionEditor ConnectionEditor
		{
			get { return this.SharepointConnectionWizardForm.ActivePage.FindControl<SharepointConnectionEditor>("ConnectionEditor"); }
		}
		#endregion

		#region Protected Methods
		protected override void OnLoad(EventArgs e)
		{
			this.SharepointConnectionWizardForm.CancelButtonClick += new EventHandler(OnSharepointConnectionWizardFormCancelButtonClick);
			this.SharepointConnectionWizardForm.OkButtonClick += new EventHandler(OnSharepointConnectionWizardFormOkButtonClick);
        }
		protected override void OnPreRender(EventArgs e)
		{
			// A page's PreRender runs before its child controls' PreRender, so the editor already
			// has Connection or IsNew when it initializes its fields.
			base.OnPreRender(e);

			if (!Page.IsPostBack)
			{
				SharepointConnectionEditor connectionEditor = this.ConnectionEditor;

				if (!Options.IsNew)
				{
					SharepointConnectionDefinition sharepointConnection = SharepointConnectionDefinition.GetConnection(Options.ConnectionId, this);

					if (sharepointConnection != null)
					{
						// A clone is handed over so the editor changes a copy; setting Connection
						// also stores its id in the editor's view state.
						connectionEditor.Connection =
							(SharepointConnectionDefinition)sharepointConnection.Clone();
					}
				}
				else
				{
					connectionEditor.IsNew = true;
				}
			}
		}
		#endregion

		#region Private Event Handlers
		private void OnSharepointConnectionWizardFormOkButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{	
				return;
			}

			try
			{
				// Save repeats the validity check and either adds or updates, leaving the saved
				// definition in Connection.
				this.ConnectionEditor.Save();

				if (this.ConnectionEditor.Connection != null)
				{
					Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
					Response.Write("window.returnValue=");
					// The id is enclosed as a JavaScript string literal before being written into
					// the script.
					Response.Write(JsUtil.EncloseJsValueString(this.ConnectionEditor.Connection.Id.ToString()));
					Response.Write(";\n");
					Response.Write("top.closeDialog(window)\n");
					Response.Write("\n//-->\n</script></head><body></body></html>");
					// Ends the response here so the page's normal markup is not rendered after the
					// script.
					Response.End();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		private void OnSharepointConnectionWizardFormCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}
		#endregion
	}
}

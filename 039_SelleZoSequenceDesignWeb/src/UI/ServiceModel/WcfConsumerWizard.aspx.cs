/*
 * Hosts WcfConsumerDisco in a modal wizard dialog for creating or editing one service consumer. On
 * the first request it reads the consumer id and the isNew flag from the query string. It then
 * hands the control a clone of the stored definition or marks it new, and enables Ok only while
 * the control reports IsValid. Ok saves through the control and returns the definition's id to the
 * opener by writing a script that sets window.returnValue and closes the dialog; Cancel closes it
 * without a value. WcfConsumerWizardOptions builds the dialog URL and reads the query string back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ServiceConsumers;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	public class WcfConsumerWizard : SystemDefinitionObjectWizard
	{
		private WcfConsumerWizardOptions options;

		protected WizardForm WizardForm;
		protected WizardTemplatedPage WcfServiceConsumerPage;
		protected System.Web.UI.UpdateProgress UpdateProgress1;

		/// <summary>
		/// Gets the wizard page.
		/// </summary>
		private WizardTemplatedPage WizardPage
		{
			get { return (WizardTemplatedPage)WizardForm.ActivePage; }
		}

		private WcfConsumerWizardOptions Options
		{
			get
			{
				if (options == null)
				{
					// Built lazily from the request's query string, so the id and the isNew flag
					// come from the URL that opened the dialog.
					options = new WcfConsumerWizardOptions(this, Request.Url.Query);
				}
				return options;
			}
		}

		private WcfConsumerDisco ServiceConsumerDiscoveryControl
		{
			get { return WizardPage.FindControl<WcfConsumerDisco>("WcfConsumerDisco"); }
		}

		/// <summary>
		/// Raises the Load event.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			WizardForm.CancelButtonClick += OCancelButtonClick;
			WizardForm.OkButtonClick += OnOkButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Done only on the first request; on postbacks the control keeps its definition in
			// view state.
			if (!Page.IsPostBack)
			{
				WcfConsumerDisco discoveryControl = ServiceConsumerDiscoveryControl;

				if (!Options.IsNew)
				{
					ServiceConsumerDefinition definition = ServiceConsumerDefinition.GetServiceConsumer(this, Options.WcfServiceConsumerDefinitionId);
					if (definition != null)
					{
						// The control edits a clone rather than the object returned by the lookup.
						discoveryControl.Definition = (ServiceConsumerDefinition)definition.Clone();
					}
				}
				else
				{
					discoveryControl.IsNew = true;
				}
			}

			base.OnPreRender(e);
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			// Evaluated at render time so the button reflects any discovery done earlier in this
			// request.
			WizardForm.ActivePage.FindControl<Button>("Ok").Enabled = ServiceConsumerDiscoveryControl.IsValid;

			base.Render(writer);
		}


		#region Local Methods

		private void OnOkButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
				WcfConsumerDisco discoveryControl = ServiceConsumerDiscoveryControl;
				discoveryControl.Save();

				Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
				Response.Write("window.returnValue=");
				Response.Write(JsUtil.EncloseJsValueString(discoveryControl.Definition.Id.ToString()));
				Response.Write(";\n");
				Response.Write("top.closeDialog(window)\n");
				Response.Write("\n//-->\n</script></head><body></body></html>");
				// Response.End ends the request by raising ThreadAbortException, which the next
				// catch swallows so it is not shown as an error.
				Response.End();
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				this.GetService<IUIService>().ShowError(ex);
			}
		}

		private void OCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}

		#endregion
	}

	/// <summary>
	/// Represents the query string options for the web service consumer wizard.
	/// </summary>
	public class WcfConsumerWizardOptions : ShowModalDialogOptions
	{
		#region Public Constants

		public const string WebServiceConsumerDefinitionIdKey = "wsConsumerId";

		public const string IsNewKey = "isNew";

		#endregion

		internal WcfConsumerWizardOptions(System.Web.UI.Control owner, string query)
			: base(owner, query)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="WcfConsumerWizardOptions"/> class.
		/// </summary>
		public WcfConsumerWizardOptions(System.Web.UI.Control owner)
			: base(owner)
		{
			// Sets the dialog page and its fixed size on the opener side; the internal constructor
			// instead rebuilds options from a query string inside the dialog.
			Url = "~/Web/UI/ServiceModel/WcfConsumerWizard.aspx";
			Width = Unit.Pixel(570);
			Height = Unit.Pixel(650);
			Scrollable = false;
			ShowStatusBar = false;
		}

		/// <summary>
		/// Gets the web service consumer definition id.
		/// </summary>
		public Guid WcfServiceConsumerDefinitionId
		{
			get { Guid id; GuidUtil.TryParse(Value, out id); return id; }
		}

		/// <summary>
		/// Gets or sets if the web service consumer is new.
		/// </summary>
		public bool IsNew {
			get
			{
				// Only "1" means new, and setting false removes the key rather than writing "0".
				return QueryString[IsNewKey] == "1";
			}

			set 
			{
				if (value)
					QueryString[IsNewKey] = "1";
				else
					QueryString.Remove(IsNewKey);
			}
		}
	}
}

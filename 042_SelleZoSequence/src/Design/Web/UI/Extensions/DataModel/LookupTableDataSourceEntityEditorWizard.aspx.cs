/*
 * Runs a wizard dialog for editing a lookup-table data source entity. On the first request,
 * OnPreInit parses the query string with DataSourcesOptions, keeps the reference path and the new
 * and read-only flags in ViewState so postbacks reuse them, and deserializes the data model.
 * OnLoad wires the wizard's OK and Cancel buttons. OK saves the editor on the first wizard page,
 * then sends a small script page that returns DataModelString through window.returnValue and
 * closes the dialog.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.ScriptHandlers;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public class LookupTableDataSourceEntityEditorWizard : DataModelBasePage, IComponentWizardView, IComponentDesignerView
	{
		protected ValidationSummary PageValidationSummary;
		protected WizardForm WizardForm;
		protected WizardTemplatedPage DataSourcesListPage;
		protected UpdateProgress UpdateProgress1;

		private new LookupTableDataSourceEntityEditor DataSourceProperties
		{
			get
			{
				// Looks up the editor by ID on the first wizard page, so it depends on that page
				// holding a control with this ID.
				return WizardForm.WizardPages[0].FindControl<LookupTableDataSourceEntityEditor>("LookupTableDataSourceEntityEditorControl");
			}
		}

		protected override bool HostRequired
		{
			get
			{
				return true;
			}
		}

		public string ReferencePath
		{
			get
			{
				return UIExtensions.Get<string>(ViewState, "ReferencePath");
			}
			set
			{
				UIExtensions.Set<string>(ViewState, "ReferencePath", value);
			}
		}

		protected bool IsNew
		{
			get
			{
				return UIExtensions.Get<bool>(ViewState, "IsNew");
			}
			set
			{
				UIExtensions.Set<bool>(ViewState, "IsNew", value);
			}
		}
		protected bool IsReadOnly
		{
			get
			{
				return UIExtensions.Get<bool>(ViewState, "IsReadOnly");
			}
			set
			{
				UIExtensions.Set<bool>(ViewState, "IsReadOnly", value);
			}
		}
		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);

			// The query string is read only on the first request; postbacks use the values stored
			// in ViewState.
			if (!IsPostBack)
			{

				DataSourcesOptions options = new DataSourcesOptions(this, Request.Url.Query);

				ReferencePath = options.ReferencePath;
				IsNew = options.IsNew;
				IsReadOnly = options.IsReadOnly;

				DataModel = Utils.DataModelDeserializer((string)options.Object);
			}

		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Event handlers are not kept across requests, so they are attached again on every
			// load.
			WizardForm.CancelButtonClick += OnCancelButtonClick;
			// In read-only mode OK is given the Cancel handler, so it closes the dialog without
			// saving or returning a value.
			if (IsReadOnly)
			{
				WizardForm.OkButtonClick += OnCancelButtonClick;
			}
			else
			{
				WizardForm.OkButtonClick += OnOkButtonClick;
			}
		}
		protected override bool IsAccessAllowed()
		{
			return IsAdminOrDeveloper();
		}

		// Get result, close dialog
		void OnOkButtonClick(object sender, EventArgs e)
		{
			// Stops if any validator failed, and the page renders again.
			if (!Page.IsValid)
				return;

			try
			{
				DataSourceProperties.Save();
			}
			catch( Exception ex )
			{
				IUIService service = Host.GetService<IUIService>();

				var sb = new StringBuilder( ex.Message );
				// Adds each inner message on its own line, so an outer message "A" over an inner
				// message "B" is shown as "A\nB".
				ex = ex.InnerException;

				while( ex != null )
				{
					sb.AppendFormat( "\n{0}", ex.Message );
					ex = ex.InnerException;
				}

				service.ShowError( sb.ToString() );
				return;
			}

			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("window.returnValue=");
			Response.Write(SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(DataModelString));
			Response.Write(";\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			// Ends the response here, so only this script page reaches the dialog.
			Response.End();
		}

		// Close dialog
		void OnCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}



		#region IComponentWizardView Members

		public bool AutoAttachSaveEvents
		{
			get
			{
				// Both properties return false; this page attaches its own OK and Cancel handlers
				// in OnLoad.
				return false;
			}
		}
		public bool AutoAttachCancelEvents
		{
			get
			{
				return false;
			}
		}

		public WizardForm Wizard
		{
			get
			{
				return WizardForm;
			}
		}


		public void SaveTo(object component)
		{
		}
        #endregion
    }
}

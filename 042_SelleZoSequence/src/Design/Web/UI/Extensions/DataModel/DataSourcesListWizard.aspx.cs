/*
 * Lets the user edit the data sources of a cloned entity data model in a wizard dialog, then hands
 * the result back to the page that opened it. On every request the data model and entity model
 * factory are passed to the list control on the first wizard page, and the OK and Cancel handlers
 * are attached. OK saves and returns the serialized model to the opener before closing the dialog.
 * Cancel only closes it. Both clear the SelectedQueryName session entry.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using System.IO;
using System.Xml;
using SelleZo.Sequence.Data.Design;
using System.Text;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Execution;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Execution;
using SelleZo.Sequence.DependencyInjection;
using SelleZo.Sequence.Effort;
using SelleZo.Sequence.Web.Utility;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public partial class DataSourcesListWizard : DataModelBasePage, IComponentWizardView, IComponentDesignerView
	{
		public override WebDesignerWindowType WindowType { get { return WebDesignerWindowType.WizardWindow; } }

		/// <summary>
		/// Found by ID on wizard page 0 on every access, so renaming DataSourcesListControl or
		/// moving it to another page affects every use below.
		/// </summary>
		private SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.DataSourcesList CurrentDataSourcesList
		{
			get
			{
				return WizardForm.WizardPages[0].FindControl<SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.DataSourcesList>("DataSourcesListControl");
			}
		}
		protected override void OnLoad(EventArgs e)
		{
			// The component is cloned only on the first request, so edits stay off the component
			// until SaveTo copies them back.
			if (!Page.IsPostBack)
			{
				// Initialize the data model.
				DataModel = (EntityDataModel)Component.Clone(true);

				CurrentDataSourcesList.AllowedEntityQueryTypeKind = ((EntityDataModelWebDesigner)Host.Designer).AllowedEntityQueryTypeKind;
			}

			// Set on every request, postbacks included, so the control always works on the page's
			// current model and factory.
			CurrentDataSourcesList.DataModel = DataModel;
			CurrentDataSourcesList.EntityModelFactory = EntityModelFactory;

			// Event subscriptions do not persist between requests, so they are attached on each
			// load.
			WizardForm.CancelButtonClick += new EventHandler(OnCancelButtonClick);
			WizardForm.OkButtonClick += new EventHandler(OnOkButtonClick);
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton manageImportsButton = WizardForm.WizardPages[0].FindControl<SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton>("ManageImportsButton");

				EntityNamespace entityModelNamespace = (EntityNamespace)(Component.EntityModelNamespace);

				// The imports button gets its dialog script only when the namespace scheme is
				// "wf", compared case-insensitively; in every other case it is hidden.
				if (entityModelNamespace != null && string.Compare(entityModelNamespace.Scheme, "wf", StringComparison.OrdinalIgnoreCase) == 0)
				{
					DataModelOptionsWizardModalDialogOptions options = new DataModelOptionsWizardModalDialogOptions(this, Host.ComponentQuery);
					options.ClientValueControl = EntityModelClientName;

					manageImportsButton.OnClientClick = ClientScript.GetShowModalDialogReference(options);
				}
				else
				{
					manageImportsButton.Visible = false;
				}
			}

			base.OnPreRender(e);
		}

		private void OnOkButtonClick(object sender, EventArgs e)
		{
			// Clear the selected query
			Session["SelectedQueryName"] = string.Empty;

			if (TrySave())
			{
				// Sends a minimal page that sets window.returnValue to the model serialized as a
				// JS string and then closes the dialog. Response.End stops the normal page output.
				Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
				Response.Write("window.returnValue=");
				Response.Write(Utils.DataModelSerializer(DataModel).EncloseJsValueString());
				Response.Write(";\n");
				Response.Write("top.closeDialog(window)\n");
				Response.Write("\n//-->\n</script></head><body></body></html>");
				Response.End();
			}
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			// Clear the selected query
			Session["SelectedQueryName"] = string.Empty;

			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}

		/// <summary>
		/// Both are false because OnLoad attaches the OK and Cancel handlers itself.
		/// </summary>
		public bool AutoAttachSaveEvents { get { return false; } }
		public bool AutoAttachCancelEvents { get { return false; } }

		public WizardForm Wizard
		{
			get { return WizardForm; }
		}

		void IComponentDesignerView.SaveTo(object component)
		{
			EntityDataModel newDataModel = (EntityDataModel)component;
			// Clearing before refilling lets sources removed in the wizard also disappear from the
			// target. The same definition instances are added, not copies.
			newDataModel.DataSources.Clear();
			foreach (DataSourceDefinition dataSource in DataModel.DataSources)
			{
				newDataModel.DataSources.Add(dataSource);
			}

			StringBuilder sb = new StringBuilder();
			// Disposing the writer flushes it, so sb holds the complete XML fragment before
			// ToString.
			using (XmlWriter xw = XmlWriter.Create(sb))
			{
				EntityModelFactory.WriteTo(xw);
			}
			newDataModel.EntityModelFragment = sb.ToString();

			Host.CurrentEditContext.SubmitChangesOptions.ApplyDataTableChanges = true;
		}
	}
}

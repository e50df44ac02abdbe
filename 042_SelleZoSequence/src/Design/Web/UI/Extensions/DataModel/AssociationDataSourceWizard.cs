/*
 * Runs a two-page dialog wizard that points one association of an entity at another query and then
 * defines its keys. On the first request, OnLoad reads the parent query name, the property name
 * and the serialized data model from the URL, and preselects the association's current related
 * query on page one. On every request, OnLoad hands the model and factory to both page controls
 * and hooks the wizard buttons. Next checks the choice and tells the keys editor whether it
 * differs from the current one. OK and Finish write the choice and keys into the parent entity and
 * return the reserialized model to the opening window.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI.WebControls;
// using ItemCheckedEventArgs = SelleZo.Sequence.Design.Web.UI.WebControls.ItemCheckedEventArgs; (no part declares it and nothing here uses it)
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Runtime.Configuration;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence.Web.Utility;
using Microsoft.CSharp;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public class AssociationDataSourceWizard : DataModelBasePage, IComponentWizardView, IComponentDesignerView
	{
		protected WizardForm WizardForm;
		protected WizardTemplatedPage DataSourcesListPage;
		protected WizardTemplatedPage DefiningAssociationKeysPage;

		/// <summary>
		/// Found by control ID on the first wizard page each time it is read.
		/// </summary>
		private DataSourcesList CurrentDataSourcesList
		{
			get { return WizardForm.WizardPages[0].FindControl<DataSourcesList>("DataSourcesListControl"); }
		}

		private DefiningAssociationKeys EditorAssociationKeys
		{
			get { return DefiningAssociationKeysPage.FindControl<DefiningAssociationKeys>("DefiningAssociationKeysControl"); }
		}

		public override WebDesignerWindowType WindowType
		{
			get { return WebDesignerWindowType.WizardWindow;	}
		}

		protected override bool HostRequired
		{
			get { return true; }
		}

		/// <summary>
		/// QueryName, PropertyName and IsNew are read from the URL only on the first request, so
		/// they are kept in view state for the postbacks that follow.
		/// </summary>
		protected string QueryName
		{
			get { return ViewState.Get<string>("QueryName"); }
			set { ViewState.Set("QueryName", value); }
		}

		protected string PropertyName
		{
			get { return ViewState.Get<string>("PropertyName"); }
			set { ViewState.Set("PropertyName", value); }
		}

		protected bool IsNew
		{
			get { return ViewState.Get<bool>("IsNew"); }
			set { ViewState.Set("IsNew", value); }
		}

		public override void OnHostCreated()
		{
			base.OnHostCreated();
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!IsPostBack)
			{
				// The query string carries the association to edit and the serialized model, and
				// it is parsed only on the first request.
				var data = new DataSourcesOptions(this, Request.Url.Query);
				IsNew = data.IsNew;
				QueryName = data.QueryName;
				PropertyName = data.PropertyName;

				// DataModel must be set before EntityModelFactory is read, because the factory is
				// built lazily from the model and stays null while no model is set.
				DataModel = Utils.DataModelDeserializer(data.Object);
				var builder = EntityModelFactory.Builder;
				var parentQuery = builder.Container.GetQuery(QueryName);
				var parentEntity = builder.Container.GetEntity(parentQuery.ElementType);
				var currentAssociation = parentEntity.GetAssociation(PropertyName);
				// Preselects the query the association uses now, so the list opens on the current
				// choice.
				CurrentDataSourcesList.SelectedQueryName = currentAssociation.RelatedEntityQuery;
			}

			// This runs on every request because on postbacks the model comes back from the hidden
			// form field read by the base page, and both controls must be handed it again.
			CurrentDataSourcesList.DataModel = DataModel;
			CurrentDataSourcesList.EntityModelFactory = EntityModelFactory;

			EditorAssociationKeys.DataModel = DataModel;
			EditorAssociationKeys.EntityModelFactory = EntityModelFactory;
			EditorAssociationKeys.PropertyName = PropertyName;
			EditorAssociationKeys.QueryName = QueryName;

			// Handlers are attached on every request because event subscriptions are not kept
			// between postbacks. Finish and OK share one handler.
			WizardForm.CancelButtonClick += OnCancelButtonClick;
			WizardForm.OkButtonClick += OkButtonClick;
			WizardForm.FinishButtonClick += OkButtonClick;
			WizardForm.NextButtonClick += OnNextButtonClick;
		}

		private void OnNextButtonClick(object sender, WizardFormNavigationEventArgs e)
		{
			// Cancelling the navigation keeps the user on the data source page.
			if (!Page.IsValid)
			{
				e.Cancel = true;
				return;
			}

			if (string.IsNullOrEmpty(CurrentDataSourcesList.SelectedQueryName))
			{
				GetService<IUIService>().ShowError("Select a query");
				e.Cancel = true;
				return;
			}

			// An association cannot use its own parent query as its related source.
			if (CurrentDataSourcesList.SelectedQueryName == QueryName)
			{
				GetService<IUIService>().ShowError(string.Concat("Cannot select the '", QueryName, "' query as the source for itself"));
				e.Cancel = true;
				return;
			}

			var builder = EntityModelFactory.Builder;
			var parentQuery = builder.Container.GetQuery(QueryName);
			var parentEntity = builder.Container.GetEntity(parentQuery.ElementType);
			var currentAssociation = parentEntity.GetAssociation(PropertyName);
			// True only when the user picked a query other than the association's current one. For
			// example, if the current query is 'Orders', picking 'Customers' gives true and
			// picking 'Orders' again gives false.
			EditorAssociationKeys.IsNew = currentAssociation.RelatedEntityQuery != CurrentDataSourcesList.SelectedQueryName;

			EditorAssociationKeys.AssociationQueryName = CurrentDataSourcesList.SelectedQueryName;
			DefiningAssociationKeysPage.Title = string.Concat("Define Association for Query ", CurrentDataSourcesList.SelectedQueryName);
		}	

		private void OkButtonClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}
			var builder = EntityModelFactory.Builder;
			var parentQuery = builder.Container.GetQuery(QueryName);
			var parentEntity = builder.Container.GetEntity(parentQuery.ElementType);

			var selectedSourceQuery = builder.Container.GetQuery(CurrentDataSourcesList.SelectedQueryName);
			EntityTypeBuilder sourceEntity;
			// When this model's container has no query of that name, the name is resolved as a
			// query reference instead. Its ReferencePath is cast to an EntityName, the engine's
			// IEntityDataModelService supplies the data model for its Namespace, and a separate
			// design-time factory looks up the query by LocalName.
			if (selectedSourceQuery != null)
			{
				sourceEntity = builder.Container.GetEntity(selectedSourceQuery.ElementType);
			}
			else
			{
				var adoDataModelService = WorkflowRuntime.Engine.GetService<IEntityDataModelService>();
				var entityName = (EntityName)builder.Container.GetQueryReference(CurrentDataSourcesList.SelectedQueryName).ReferencePath;

				var sourceFactory = new DesigntimeEntityModelFactory(adoDataModelService.GetDataModel(entityName.Namespace), Host);

				selectedSourceQuery = sourceFactory.Builder.Container.GetQuery(entityName.LocalName);

				sourceEntity = sourceFactory.Builder.Container.GetEntity(selectedSourceQuery.ElementType);
			}
			// Update the relevant properties in the defining entity on the Entity model builder.
			parentEntity.GetAssociation(PropertyName).RelatedEntityQuery = CurrentDataSourcesList.SelectedQueryName;
			// The keys go into the same parent entity after RelatedEntityQuery is set.
			// DataModelString, read afterwards, serializes the factory, so these edits are what
			// the opener receives.
			EditorAssociationKeys.SaveTo(parentEntity);

			// Upon successful completion, send back the serialized data model to the opener.
			ClientScript.RegisterClientScriptBlock(
				typeof(Page), "close",
				string.Format("window.returnValue = {0}; top.closeDialog(window);", DataModelString.EncloseJsValueString()), true);
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			// Closes the dialog without setting window.returnValue, so no changed model is sent
			// back.
			ClientScript.RegisterClientScriptBlock(
				typeof(Page), "close", "top.closeDialog(window);", true);
		}

		/// <summary>
		/// Both flags return false, and the page attaches its own wizard button handlers in OnLoad.
		/// </summary>
		public bool AutoAttachSaveEvents
		{
			get { return false; }
		}

		public bool AutoAttachCancelEvents
		{
			get { return false; }
		}

		public WizardForm Wizard
		{
			get { return WizardForm; }
		}

		public void SaveTo(object component)
		{
		}
	}
}

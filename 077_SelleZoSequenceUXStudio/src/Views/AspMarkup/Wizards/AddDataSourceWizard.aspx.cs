/*
 * Adds a data source control next to a chosen element of a form design document. On first load, a
 * read session fills the query list from the entity model and proposes an ID for the data source
 * control type set in the environment settings. The OK click handler, attached on every request,
 * works in a write session. It checks that the ID is valid and unique, creates the control inside
 * an action scope, and sets its query name. It then writes a script page that hands the final ID
 * and the action response to the opener. The target element comes from the elementId query-string
 * value on each request.
 */
using System;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards
{
	using System.Web.UI.WebControls;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
	using System.Web.UI;
	using SelleZo.Sequence.Forms.Design.Web;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using SelleZo.Sequence.Forms.Design;
	using SelleZo.Sequence.Forms.Design.Web.Globalization;
	using SelleZo.Sequence.Design.Web;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Data.Modeling;
	using System.ComponentModel;
	using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.Design;
	using System.Web.DynamicData;
	using SelleZo.Sequence.ComponentModel;

	public partial class AddDataSourceWizard : DesignSurfacePage
	{
		/// <summary>
		/// The query list lives on the first wizard page, so it is looked up there rather than on
		/// the active page.
		/// </summary>
		private EntityQueryList QueryList
		{
			get
			{
				return this.WizardForm.WizardPages[0].FindControl<EntityQueryList>("QueryList");
			}
		}

		public override WebDesignerWindowType WindowType
		{
			get
			{
				return WebDesignerWindowType.WizardWindow;
			}
		}

		protected string ElementId
        {
            get { return Request.QueryString["elementId"]; }
        }

		/// <summary>
		/// Event handlers are not kept between requests, so the OK click handler must be attached
		/// on every request, postbacks included, before the click is raised.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			((Button)this.WizardForm.ActivePage.FindControl<WizardButton>("OkButton")).Click += OnOkButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// This runs only on the first load, so on postback the text box keeps what the user
			// typed instead of a freshly proposed name.
			if (!this.Page.IsPostBack)
			{
				TextBox tbDataSourceId = this.WizardForm.ActivePage.FindControl<TextBox>("DataSourceIdTextBox");
				using (FormDesignSession session = this.CreateReadSession())
				{
					this.BindQueriesList(session);
					tbDataSourceId.Text = this.GetNewDataSourceName(session, GetEntityDataSourceControlType(session));
				}
			}
			// This runs on every request and exposes the host's root component query to client
			// script as the global variable rootQuery.
			Page.ClientScript.RegisterStartupScript(typeof(Page), "PageGlobalVariables", string.Format(@"
var rootQuery = {0};
", SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(base.Host.RootComponentQuery)), true);
			base.OnPreRender(e);
		}

		/// <summary>
		/// Reloads the entity model into the query list from a new read session, so the list shows
		/// the model as it is now.
		/// </summary>
		protected void btnEditQuery_Click(object sender, EventArgs e)
		{
			using (FormDesignSession session = this.CreateReadSession())
			{
				this.BindQueriesList(session);
			}
		}

		private void OnOkButtonClick(object sender, EventArgs e)
		{
			if (!this.Page.IsValid)
			{
				return;
			}
			string dataSourceId = this.WizardForm.ActivePage.FindControl<TextBox>("DataSourceIdTextBox").Text;
			string queryName = this.QueryList.SelectedQueryName;
			// A write session is needed because the document changes. The early returns below
			// leave without calling WriteResponse, so the page then renders as usual.
			using (FormDesignSession session = this.CreateWriteSession())
			{
				IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
				if (host == null)
				{
					return;
				}
				if (host.RootComponent == null)
				{
					return;
				}
				FormDocumentDesigner designer = (FormDocumentDesigner)host.GetDesigner(host.RootComponent);
				ControlDesignerAdapter targetDesigner = designer.GetElementDesigner(this.ElementId) as ControlDesignerAdapter;
				if (targetDesigner == null)
				{
					return;
				}
				INameCreationService nameCreationService = (INameCreationService)session.GetService(typeof(INameCreationService));
				if (nameCreationService != null)
				{
					try
					{
						// INameCreationService.ValidateName reports an invalid name by throwing.
						// The exception is turned into an error shown through IUIService.
						nameCreationService.ValidateName(dataSourceId);
					}
					catch (Exception _)
					{
						GetService<IUIService>().ShowError(String.Format("The data source ID '{0}' is invalid.", dataSourceId));
						return;
					}
				}
				System.Web.UI.Control target = targetDesigner.Control;
				// Uniqueness is checked against every component in the container of the target
				// control's site.
				if (target.Site.Container.Components[dataSourceId] != null)
				{
					GetService<IUIService>().ShowError(String.Format("The data source ID '{0}' must be unique.", dataSourceId));
					return;
				}
				FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
				// Changes made inside the scope are copied into the response by Populate before
				// the scope is disposed.
				using (FormDocumentDesignerActionScope scope = new FormDocumentDesignerActionScope(session))
				{
					System.Web.UI.Control source = Activator.CreateInstance(GetEntityDataSourceControlType(session)) as System.Web.UI.Control;
					IDynamicDataSource dynamicDataSource = source as IDynamicDataSource;
					source.ID = dataSourceId;
					if (dynamicDataSource != null)
					{
						dynamicDataSource.EnableInsert = true;
						dynamicDataSource.EnableUpdate = true;
						dynamicDataSource.EnableDelete = true;
					}
					// The ID returned here replaces the typed one, and it is the value sent back
					// to the client.
					dataSourceId = designer.AddControlToDocument(source, target, System.Web.UI.Design.ControlLocation.After);
					// The property is looked up by name, so the query name is set only on control
					// types that expose QueryName.
					PropertyDescriptor pd = TypeDescriptor.GetProperties(source)["QueryName"];
					if (pd != null)
					{
						pd.SetValue(source, queryName);
					}
					scope.Populate(response);
				}
				response.SelectedElementId = this.ElementId;
				response.ETag = session.DocumentETag;
				response.HasPendingChanges = session.HasPendingChanges;
				response.ActionName = "AddDataSource";
				this.WriteResponse(response, dataSourceId);
			}
		}

		/// <summary>
		/// Writes a minimal page whose script sets window.returnValue to a two-item array, [ID,
		/// response JSON], and calls top.closeDialog(window). Response.End stops the rest of the
		/// page from rendering.
		/// </summary>
		private void WriteResponse(FormDocumentDesignerActionResponse response, string dataSourceId)
		{
			Response.Write(
				"<html><head><script type=\"text/javascript\"><!--//\n"
					+ "window.returnValue=");
			Response.Write("[" + SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(dataSourceId) + ",");
			Response.Write(response.ToJSonString() + "];");
			Response.Write("\n"
				+ "top.closeDialog(window)\n"
				+ "\n"
				+ "//-->\n"
				+ "</script></head>"
				+ "<body></body></html>");
			Response.End();
		}

		private void BindQueriesList(FormDesignSession session)
		{
			EntityModel entityModel = this.GetEntityModel(session);
			this.QueryList.EntityModel = entityModel;
		}

		/// <summary>
		/// The model is resolved in this order: data model provider, then the data model for the
		/// host, then its entity model factory, then the model for the workspace.
		/// </summary>
		private EntityModel GetEntityModel(FormDesignSession session)
		{
			IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
			IEntityModelWorkspace workspace = (IEntityModelWorkspace)session.GetService(typeof(IEntityModelWorkspace));
			IDesignTimeDataModelProvider modelProvider = (IDesignTimeDataModelProvider)session.GetService(typeof(IDesignTimeDataModelProvider));
			return modelProvider.GetDataModel(host).EntityModelFactory.GetModel(workspace);
		}

		/// <summary>
		/// Returns an empty string when there is no type or no target site. Otherwise it uses the
		/// name creation service, or falls back to the site name plus "DataSource", so a site named
		/// Grid1 gives Grid1DataSource.
		/// </summary>
		private string GetNewDataSourceName(FormDesignSession session, Type dataSourceType)
		{
			if (dataSourceType == null)
			{
				return string.Empty;
			}
			ISite site = this.GetSite(session);
			if (site != null)
			{
				INameCreationService nameCreationService = (INameCreationService)site.GetService(typeof(INameCreationService));
				if (nameCreationService != null)
				{
					return nameCreationService.CreateName(site.Container, dataSourceType);
				}
				return site.Name + "DataSource";
			}
			return string.Empty;
		}

		private ISite GetSite(FormDesignSession session)
		{
			IComponent component = this.GetComponent(session);
			return component != null ? component.Site : null;
		}

		/// <summary>
		/// Goes from the root component's designer to the element designer for elementId, then to
		/// its control. It returns null as soon as any step is missing.
		/// </summary>
		private IComponent GetComponent(FormDesignSession session)
		{
			IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
			if (host == null)
			{
				return null;
			}
			if (host.RootComponent == null)
			{
				return null;
			}
			FormDocumentDesigner designer = (FormDocumentDesigner)host.GetDesigner(host.RootComponent);
			ControlDesignerAdapter targetDesigner = designer.GetElementDesigner(this.ElementId) as ControlDesignerAdapter;
			if (targetDesigner == null)
			{
				return null;
			}
			return targetDesigner.Control;
		}

		private Type GetEntityDataSourceControlType(FormDesignSession session)
		{
			IFormDesignerEnvironmentSettings environmentSettings = (IFormDesignerEnvironmentSettings)session.GetService(typeof(IFormDesignerEnvironmentSettings));
			return environmentSettings.DataSourceControlType;
		}
	}
}

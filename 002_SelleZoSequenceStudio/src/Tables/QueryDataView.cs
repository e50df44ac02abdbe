/*
 * Shows the rows of an entity query in a grid hosted by the master page, and requires at least
 * read permission. OnPreInit hooks the master's grid events. When the grid needs data, the data
 * source gets the view name or the query name, and the grid is bound to it. After columns load,
 * any columns from GetExtraColumns are appended. When a delete command arrives, the data source's
 * delete switch is set to match the master's. A nested data-context manager eagerly includes
 * associations of every query in the model so related values can fill grid columns. A failure
 * while processing the request is logged by its innermost exception, and the user is transferred
 * to the custom error page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Diagnostics;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Data;

using Controls = SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Metadata.Utils;
using SelleZo.Sequence.Design.Utils;

namespace SelleZo.Sequence.Studio.Tables
{
	public class QueryDataView : EntityQueryPage
	{
		protected DataManagerControl dmDataManager;
		protected Controls::DataSource dsTableDataSource;

		protected override TablePermissionAccess MinimumPermissionsRequired
		{
			get
			{
				return TablePermissionAccess.Read;
			}
		}

		public override void ProcessRequest(HttpContext context)
		{
			try
			{
				base.ProcessRequest(context);
			}
			catch (Exception ex)
			{
				// Unwraps to the innermost exception so the logged and displayed message is the
				// root cause and not a wrapper's. The message is URL-encoded before it is put into
				// the errorMessage query string.
				while (ex.InnerException != null)
				{
					ex = ex.InnerException;
				}

				DiagnosticUtility.EventLog.LogError(ex.Message, ex);
				this.Server.Transfer(ResolveUrl("~/Error/Custom_Error.aspx") + "?errorMessage=" + this.Server.UrlEncode(ex.Message));
			}
		}

		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);

			// The Master property casts base.Master, so this page must run under a
			// QueryDataViewMaster or the cast throws here.
			this.Master.LoadDataSource += new GridNeedDataSourceEventHandler(this.OnMasterLoadDataSource);
			this.Master.DeleteCommand += new GridCommandEventHandler(this.OnMasterDeleteCommand);
			this.Master.SortColumnsInitialized += new EventHandler(this.OnSortColumnsInitialized);
			this.Master.ColumnsLoaded += new EventHandler(this.OnMasterColumnsLoaded);
		}

		private void OnMasterColumnsLoaded(object sender, EventArgs e)
		{
			// Extra columns are added only when the sender is a Grid; any other sender is ignored.
			Controls::Grid grid = sender as Controls::Grid;

			if (grid == null)
			{
				return;
			}

			// A null list, which is what the default GetExtraColumns returns, adds nothing;
			// subclasses override it to append columns after the loaded ones.
			List<GridColumn> extraColumns = this.GetExtraColumns();

			if (extraColumns != null)
			{
				foreach (GridColumn extraColumn in extraColumns)
				{
					grid.MasterTableView.Columns.Add(extraColumn);
				}
			}
		}

		private void OnSortColumnsInitialized(object sender, EventArgs e)
		{
		}

		protected virtual void OnMasterDeleteCommand(object sender, GridCommandEventArgs e)
		{
			// Copies the master's EnableDelete onto the data source when a delete command arrives,
			// so the data source's delete setting follows the master's for that command.
			this.dsTableDataSource.EnableDelete = this.Master.EnableDelete;
		}

		protected virtual List<GridColumn> GetExtraColumns()
		{
			return null;
		}

		protected void OnMasterLoadDataSource(object sender, GridNeedDataSourceEventArgs e)
		{
			// Uses the view name when the query has a view. The sender is cast to both Grid and
			// RadGrid, so it must be assignable to both, and the same data source ID is set on the
			// grid and on its MasterTableView.
			dsTableDataSource.QueryName = this.HasView ? this.QueryViewName : this.QueryName;
			((Controls::Grid)sender).DataSourceID = "Content$dsTableDataSource";
			((SelleZo.Rad.Web.UI.RadGrid)sender).MasterTableView.DataSourceID = "Content$dsTableDataSource";
		}


		/// <summary>
		/// Handles the <see cref="DataManagerControl.DataContextManagerCreating">DataManagerControl.DataContextManagerCreating</see> event of the <see cref="DataManagerControl">DataManagerControl</see> control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="DataManagerControlEventArgs">DataManagerControlEventArgs</see> that contains the event data.</param>
		protected void OnDataContextManagerCreating(object sender, DataManagerControlEventArgs e)
		{
			// Loads the data model for this page's entity namespace and hands back the
			// eager-including TableDataContextManager, with the Engine as its service provider.
			IEntityDataModelService service = this.Engine.GetService<IEntityDataModelService>();
			EntityDataModel model = service.GetDataModel(this.EntityNamespace);

			e.DataContextManager = new TableDataContextManager(model, this.Engine);
		}

		/// <summary>
		/// Gets a reference to the <see cref="QueryDataViewMaster">QueryDataViewMaster</see>.
		/// </summary>
		/// <value>
		/// A reference to the <see cref="QueryDataViewMaster">QueryDataViewMaster</see>.
		/// </value>
		public new QueryDataViewMaster Master
		{
			get { return (QueryDataViewMaster)base.Master; }
		}

		/// <summary>
		/// Data-context manager whose query providers preload association data, so grid columns can
		/// show related values.
		/// </summary>
		private class TableDataContextManager : Data.DataContextManager
		{
			internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
				: base(primaryModel, serviceProvider)
			{

			}

			protected override IEntityProvider CreateQueryProvider(EntityModel model)
			{
				IEntityProvider provider = base.CreateQueryProvider(model);

				EntityLoadOptions options = provider.LoadOptions;

				// Walks every query in the default container, not only the current one, so the
				// load options cover all of them.
				foreach (EntityQuery query in model.DefaultContainer.Queries)
				{
					foreach (EntityAssociation assoc in query.ElementType.Associations)
					{
						// Associations that have a DisplayMember are never included. Others are
						// included unless the related query's data source is in an external
						// namespace whose scheme has a dot that is not its last character. For
						// example, scheme "a.b" excludes the association, while "ab" or "ab."
						// keeps it included.
						bool shouldInclude = assoc.DisplayMember == null;

						if (shouldInclude && assoc.RelatedQuery != null && assoc.RelatedQuery.DataSource != null && assoc.RelatedQuery.DataSource.Name.Namespace.IsExternalNamespace())
						{
							string scheme = assoc.RelatedQuery.DataSource.Name.Namespace.Scheme;
							int indexOfPoint = scheme.IndexOf('.');

							if (indexOfPoint > -1 && indexOfPoint < scheme.Length - 1)
							{
								shouldInclude = false;
							}
						}

						if (shouldInclude)
						{
							//Include the reference in case it should appear in a Grid column
							options.Include(assoc);
						}
					}
				}

				return provider;
			}
		}
	}
}

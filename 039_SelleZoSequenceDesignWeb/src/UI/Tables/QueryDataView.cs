/*
 * Hosts a grid of table query data inside its master page and reacts to the grid events that the
 * master raises. OnPreInit attaches handlers to the master, which then asks this page for extra
 * columns, sets delete permission before deletes, and points the grid at the page's shared data
 * source on each load. The data context behind that source is created with query caching off. It
 * eager-loads associations that have no display member of their own. A request failure is logged
 * by its innermost exception and turned into a redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.Web;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public class QueryDataView : EntityQueryPage
    {
        protected DataManagerControl dmDataManager;
        protected DataSource dsTableDataSource;

        /// <summary>
        /// Casts the page's master, so any master other than a QueryDataViewMaster makes this
        /// getter throw an InvalidCastException.
        /// </summary>
        public QueryDataViewMaster Master
        {
            get { return (QueryDataViewMaster)Page.Master; }
        }

        protected override TablePermissionAccess MinimumPermissionsRequired
        {
            get { return TablePermissionAccess.Read; }
        }

        public override void ProcessRequest(HttpContext context)
        {
            try
            {
                base.ProcessRequest(context);
            }
            catch (Exception ex)
            {
                // Walks to the innermost exception so that the log and the error page show the
                // root message instead of a wrapper's.
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);

                RedirectToErrorPage(ex.Message);
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            Master.LoadDataSource += new GridNeedDataSourceEventHandler(OnMasterLoadDataSource);
            Master.DeleteCommand += new GridCommandEventHandler(OnMasterDeleteCommand);
            Master.SortColumnsInitialized += new EventHandler(OnSortColumnsInitialized);
            Master.ColumnsLoaded += new EventHandler(OnMasterColumnsLoaded);
            Master.ItemDataBound += new GridItemEventHandler(OnMasterItemDataBound);
        }

        private void OnMasterColumnsLoaded(object sender, EventArgs e)
        {
            Grid master = sender as Grid;

            if (master != null)
            {
                // Subclasses add columns by overriding GetExtraColumns; the default null adds
                // none.
                List<GridColumn> extraColumns = GetExtraColumns();

                if (extraColumns != null)
                {
                    foreach (GridColumn item in extraColumns)
                    {
                        master.MasterTableView.Columns.Add(item);
                    }
                }
            }
        }

        private void OnSortColumnsInitialized(object sender, EventArgs e)
        {
        }
        
        protected virtual void OnMasterDeleteCommand(object sender, GridCommandEventArgs e)
        {
            // set parameter before deletion
            dsTableDataSource.EnableDelete = Master.EnableDelete;
        }

        protected virtual void OnMasterItemDataBound(object sender, GridItemEventArgs e)
        {
        }

        protected virtual List<GridColumn> GetExtraColumns()
        {
            return null;
        }

        protected void OnMasterLoadDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // A view, when present, takes precedence over the query as the data source's query
            // name.
            dsTableDataSource.QueryName = HasView ? this.QueryViewName : this.QueryName;

            // it is not binded manually because we have more than one consumers
            // so return the source ids
            ((Grid)sender).DataSourceID = "Content$dsTableDataSource";
            ((Grid)sender).MasterTableView.DataSourceID = "Content$dsTableDataSource";
        }

        protected void OnDataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            // Builds the manager from the data model of this page's entity namespace, with the
            // engine as the service provider.
            var instance = new TableDataContextManager(Engine.GetService<IEntityDataModelService>().GetDataModel(EntityNamespace), Engine);

            // Disable caching of data contexts.
            instance.GetDataContext().EnableQueryDataCaching = false;

            e.DataContextManager = instance;
        }

        private class TableDataContextManager : DataContextManager
        {
            internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
                : base(primaryModel, serviceProvider)
            {
            }

            /// <summary>
            /// Runs for each provider the manager creates, and changes that provider's LoadOptions
            /// in place before returning it.
            /// </summary>
            protected override IEntityProvider CreateQueryProvider(EntityModel model)
            {
                IEntityProvider instance = base.CreateQueryProvider(model);

                // As we have both entities as object references in a single fetch - due to association,
                // we need to populate display member overriden here
                EntityLoadOptions options = instance.LoadOptions;
                foreach (EntityQuery query in model.DefaultContainer.Queries)
                {
                    foreach (EntityAssociation association in query.ElementType.Associations)
                    {
                        // Associations that define their own DisplayMember are skipped; only those
                        // without one are candidates for Include.
                        bool shouldcontine = association.DisplayMember == null;

                        // Associations to an external namespace whose scheme holds a '.' followed by more text are not included.
                        if (shouldcontine && association.RelatedQuery != null && association.RelatedQuery.DataSource != null && EntityNamespaceExtension.IsExternalNamespace(association.RelatedQuery.DataSource.Name.Namespace))
                        {
                            string scheme = association.RelatedQuery.DataSource.Name.Namespace.Scheme;
                            int index = scheme.IndexOf('.');

                            // For a scheme "x.y" the dot is at index 1 and length minus one is 2,
                            // so the association is excluded. For "xy." the dot is the last
                            // character, so the association stays included.
                            if (index > -1 && index < scheme.Length - 1)
                            {
                                shouldcontine = false;
                            }
                        }

                        if (shouldcontine)
                        {
                            options.Include(association);
                        }
                    }
                }

                return instance;
            }
        }
    }
}

/*
 * Design-time support shared by the entity data source designers. It resolves the component's
 * query name through a design-time data model provider service into an EntityModel and
 * EntityQuery, which drive CanConfigure, CanRefreshSchema, the smart-tag list and the single
 * "DefaultView" schema view. Property setters write through TypeDescriptor so the designer host
 * sees the change, then raise DataSourceChanged so bound controls refresh. PreFilterProperties
 * hides grouping and select properties from the grid and attaches query, order-by and where
 * editors. EntityDataSourceDesigner and LinqDataSourceDesigner are the concrete designers; the
 * LINQ one also hides its context and table properties.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Collections.Generic;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.ComponentModel;
using System.Web.UI.WebControls;
using System.Linq.Expressions;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.DataAnnotations;

namespace SelleZo.Sequence.Web.UI.Design
{
    public abstract class EntityDataSourceDesignerBase : DataSourceDesigner
    {
        #region Constructor

        protected EntityDataSourceDesignerBase()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// A new collection is built on each access: the base lists first, then a fresh
        /// EntityDataSourceActionList over this designer.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(new EntityDataSourceActionList(this));
                return actionLists;
            }
        }

        public override bool CanConfigure
        {
            get
            {
                // Configuring needs only the provider service on the component's site; a query
                // name is not required.
                return this.GetDataModelProvider() != null;
            }
        }

        public override bool CanRefreshSchema
        {
            get
            {
                // Refreshing needs a query name as well as a provider, so a newly dropped data
                // source without one reports false.
                if (string.IsNullOrEmpty(this.DataSource.QueryName))
                {
                    return false;
                }
                return this.GetDataModelProvider() != null;
            }
        }

        public bool AutoGenerateOrderByClause
        {
            // These getters cast to the concrete EntityDataSource because the IEntityDataSource
            // view used elsewhere does not expose these members. They therefore need the component
            // to be an EntityDataSource.
            get { return ((EntityDataSource)this.DataSource).AutoGenerateOrderByClause; }
            set
            {
                // Unlike the Enable* setters, this one writes and raises DataSourceChanged even
                // when the value is unchanged.
                SetProperty("AutoGenerateOrderByClause", value);
                OnDataSourceChanged(EventArgs.Empty);
            }
        }

        public bool AutoGenerateWhereClause
        {
            get { return ((EntityDataSource)this.DataSource).AutoGenerateWhereClause; }
            set
            {
                SetProperty("AutoGenerateWhereClause", value);
                OnDataSourceChanged(EventArgs.Empty);
            }
        }

        public string QueryName
        {
            get { return this.DataSource.QueryName; }
            set
            {
                // Only a real change is written. It raises both DataSourceChanged and
                // SchemaRefreshed, because a different query can have different fields and bound
                // controls must rebuild their columns.
                if (value != this.DataSource.QueryName)
                {
                    SetProperty("QueryName", value);
                    OnDataSourceChanged(EventArgs.Empty);
                    OnSchemaRefreshed(EventArgs.Empty);
                }
            }
        }

        public bool EnableDelete
        {
            get { return this.DataSource.EnableDelete; }
            set
            {
                // Comparing first avoids marking the document dirty and refreshing bound controls
                // when the action list writes back the same value.
                if (value != this.DataSource.EnableDelete)
                {
                    SetProperty("EnableDelete", value);
                    OnDataSourceChanged(EventArgs.Empty);
                }
            }
        }

        public bool EnableInsert
        {
            get { return this.DataSource.EnableInsert; }
            set
            {
                if (value != this.DataSource.EnableInsert)
                {
                    SetProperty("EnableInsert", value);
                    OnDataSourceChanged(EventArgs.Empty);
                }
            }
        }

        public bool EnableUpdate
        {
            get { return this.DataSource.EnableUpdate; }
            set
            {
                if (value != this.DataSource.EnableUpdate)
                {
                    SetProperty("EnableUpdate", value);
                    OnDataSourceChanged(EventArgs.Empty);
                }
            }
        }

        public string OrderBy
        {
            get { return ((EntityDataSource)this.DataSource).OrderBy; }
            set
            {
                // OrderBy, Where and both parameter collections write and notify unconditionally,
                // with no equality check.
                SetProperty("OrderBy", value);
                OnDataSourceChanged(EventArgs.Empty);
            }
        }

        public string Where
        {
            get { return ((EntityDataSource)this.DataSource).Where; }
            set
            {
                SetProperty("Where", value);
                OnDataSourceChanged(EventArgs.Empty);
            }
        }

        public ParameterCollection OrderByParameters
        {
            get { return ((EntityDataSource)this.DataSource).OrderByParameters; }
            set
            {
                SetProperty("OrderByParameters", value);
                OnDataSourceChanged(EventArgs.Empty);
            }
        }

        public ParameterCollection WhereParameters
        {
            get { return ((EntityDataSource)this.DataSource).WhereParameters; }
            set
            {
                SetProperty("WhereParameters", value);
                OnDataSourceChanged(EventArgs.Empty);
            }
        }

        public ICollection<EntityParameter> QueryParameters
        {
            get
            {
                // Null means there is no query or it takes no parameters; callers must tell this
                // apart from an empty collection.
                EntityQuery query = this.EntityQuery;
                if (query == null || !query.IsParameterizable)
                {
                    return null;
                }
                return query.Parameters;
            }
        }

        /// <summary>
        /// These three are constant, so the view always reports paging, total row counts and
        /// sorting as supported, whatever query is selected.
        /// </summary>
        public bool CanPage
        {
            get { return true; }
        }

        public bool CanRetrieveTotalRowCount
        {
            get { return true; }
        }

        public bool CanSort
        {
            get { return true; }
        }

        #endregion

        #region Methods

        public override string[] GetViewNames()
        {
            // There is only one view; GetView accepts this name in any letter case.
            return new string[] { "DefaultView" };
        }

        public override DesignerDataSourceView GetView(string viewName)
        {
            // A null or empty name also maps to the default view. Any other name returns null, so
            // callers must handle a missing view.
            if (!string.IsNullOrEmpty(viewName) && !string.Equals(viewName, "DefaultView", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            // A new view object is made on each call; it holds no state of its own beyond a
            // reference back to this designer.
            return new EntityDesignerDataSourceView(this, "DefaultView");
        }

        public override void Configure()
        {
        }

        public override void RefreshSchema(bool preferSilent)
        {
        }

        #endregion

        #region Internals

        /// <summary>
        /// The cast means the designed component must implement IEntityDataSource. Every member
        /// that reads DataSource depends on it.
        /// </summary>
        internal IEntityDataSource DataSource
        {
            get { return (IEntityDataSource)this.Component; }
        }

        internal EntityQuery EntityQuery
        {
            // This is not cached. Each read reloads the model and looks the query up again, and
            // errors are reported through the debug service and give null.
            get { return GetEntityQuery(); }
        }

        /// <summary>
        /// The model is resolved in two steps. The provider returns the data model for the current
        /// designer host, then its factory builds the entity model for the site's
        /// IEntityModelWorkspace. It returns null at the first missing piece.
        /// </summary>
        internal EntityModel GetEntityModel()
        {
            if (this.DataSource == null)
                return null;

            IDesignTimeDataModelProvider provider = GetDataModelProvider();
            if (provider == null)
                return null;

            // The provider check above implies a site exists, since GetDataModelProvider returns
            // null without one.
            ISite site = this.Component.Site;

            EntityDataModel model = provider.GetDataModel((IDesignerHost)site.GetService(typeof(IDesignerHost)));
            if (model != null)
                return model.EntityModelFactory.GetModel((IEntityModelWorkspace)site.GetService(typeof(IEntityModelWorkspace)));

            return null;
        }

        #endregion

        #region Overrides

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // The descriptors stay in the collection but become non-browsable, so values already
            // set are kept.
            HideProperty("GroupBy", properties);
            HideProperty("OrderGroupsBy", properties);
            HideProperty("Select", properties);

            Type componentType = this.Component.GetType();

            var queryName = (PropertyDescriptor)properties["QueryName"];
            // QueryName gets a drop-down editor and the query converter. This is the same
            // converter the smart-tag Query property uses, so both show the same list.
            if (queryName != null)
                properties["QueryName"] = TypeDescriptor.CreateProperty(componentType, queryName, new EditorAttribute(typeof(QueryNameWebUITypeEditor), typeof(IWebUITypeEditor)), new TypeConverterAttribute(typeof(EntityDataSourceQueryConverter)));

            var orderBy = (PropertyDescriptor)properties["OrderBy"];
            if (orderBy != null)
                properties["OrderBy"] = TypeDescriptor.CreateProperty(orderBy.ComponentType, orderBy, new EditorAttribute(typeof(OrderByWebUITypeEditor), typeof(IWebUITypeEditor)));

            var where = (PropertyDescriptor)properties["Where"];
            if (where != null)
                properties["Where"] = TypeDescriptor.CreateProperty(where.ComponentType, where, new EditorAttribute(typeof(WhereWebUITypeEditor), typeof(IWebUITypeEditor)));
        }

        /// <summary>
        /// Shared with subclasses; a name not present in the dictionary is ignored.
        /// </summary>
        protected void HideProperty(string propertyName, IDictionary properties)
        {
            var property = (PropertyDescriptor)properties[propertyName];
            if (property != null)
                properties[propertyName] = TypeDescriptor.CreateProperty(property.ComponentType, property, BrowsableAttribute.No);
        }

        #endregion

        #region Privates

        /// <summary>
        /// The write goes through the component's property descriptor rather than a direct
        /// assignment, so the designer's change tracking and undo see the edit. propertyName must
        /// name an existing property of the data source.
        /// </summary>
        protected void SetProperty(string propertyName, object newValue)
        {
            var target = this.DataSource;
            PropertyDescriptor property = TypeDescriptor.GetProperties(target)[propertyName];
            property.SetValue(target, newValue);
        }

        protected EntityQuery GetEntityQuery()
        {
            var dataSource = DataSource;
            if (dataSource == null)
                return null;

            // Without a query name no model lookup is attempted, which avoids loading the model
            // for an unconfigured data source.
            if (string.IsNullOrEmpty(dataSource.QueryName))
                return null;

            EntityQuery query = null;

            try
            {
                EntityModel model = GetEntityModel();
                if (model != null)
                    query = model.GetQuery(dataSource.QueryName);
            }
            catch (Exception ex)
            {
                // Any failure while loading the model or finding the query is reported to the
                // designer debug service if one is registered, and the method then returns null. A
                // broken model therefore never throws out of the designer.
                IComponentDesignerDebugService debuggService = (IComponentDesignerDebugService)this.Component.Site.GetService(typeof(IComponentDesignerDebugService));
                if (debuggService != null)
                    debuggService.Fail(string.Format("An exception was thrown when calling '{0}'. The exception message is:\n\n{1}", $"{nameof(EntityDataSourceDesigner)}.{nameof(GetEntityQuery)}", ex.Message));
            }

            return query;
        }

        private IDesignTimeDataModelProvider GetDataModelProvider()
        {
            // A component not yet sited returns null, which makes CanConfigure and
            // CanRefreshSchema false.
            ISite site = this.Component.Site;
            if (site != null)
                return (IDesignTimeDataModelProvider)site.GetService(typeof(IDesignTimeDataModelProvider));
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Concrete designer that uses the base behaviour unchanged.
    /// </summary>
    public class EntityDataSourceDesigner : EntityDataSourceDesignerBase
    {
    }

    public class LinqDataSourceDesigner : EntityDataSourceDesignerBase
    {
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // Both properties are hidden from the grid after the base filtering has run.
            HideProperty("ContextTypeName", properties);
            HideProperty("TableName", properties);

            Type componentType = this.Component.GetType();
            var tableName = (PropertyDescriptor)properties["TableName"];
            // The already-hidden TableName descriptor is wrapped again with hidden serialization,
            // so the designer also stops writing it to markup.
            if (tableName != null)
                properties["TableName"] = TypeDescriptor.CreateProperty(componentType, tableName, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
        }
    }
}

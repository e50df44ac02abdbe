using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Provides a set of methods and properties that you can use to manipulate <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> data through
    /// a <see cref="SelleZo.Sequence.Data.DataContext"/> object.
    /// </summary>
    public sealed class EntityDataSourceView : DataSourceView, IStateManager
    {
        private static readonly object EventDataContextCreating = new object();
        private static readonly object EventDataContextCreated = new object();
        private static readonly object EventDataContextDisposing = new object();
        private static readonly object EventSelecting = new object();
        private static readonly object EventSelected = new object();
        private static readonly object EventDeleted = new object();
        private static readonly object EventDeleting = new object();
        private static readonly object EventInserted = new object();
        private static readonly object EventInserting = new object();
        private static readonly object EventUpdated = new object();
        private static readonly object EventUpdating = new object();

        private bool enableInsert = true;
        private bool enableUpdate = true;
        private bool enableDelete = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> class.
        /// </summary>
        /// <param name="owner">The owner of the instance.</param>
        /// <param name="name">The name of the data source view.</param>
        /// <param name="context">The HTTP context in which to retrieve data.</param>
        public EntityDataSourceView(EntityDataSource owner, string name, HttpContext context)
            : base(owner, name)
        {
            // Paging and sorting by the bound control are on by default. The generated where and
            // order-by clauses start off.
            this.autoPage = true;
            this.autoSort = true;

            this.owner = owner;
            this.httpContext = context;
        }

        /// <summary>
        /// Gets or sets the name of the data context's query method to use.
        /// If the query name does not exists in the data context, an error is thrown.
        /// </summary>
        /// <value>The name of the query method to use. The default is <see cref="System.String.Empty"/>.</value>
        public string QueryName
        {
            get
            {
                return queryName ?? string.Empty;
            }
            set
            {
                // Changing the query name clears the cached query and element type before
                // listeners are told, so any rebind resolves the new query.
                if (queryName != value)
                {
                    queryName = value;
                    OnQueryChanged();
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that enables results from the entity data source's query method to be ordered.
        /// </summary>
        /// <value>true if the data retrieved from the entity data source orders results; otherwise, false.
        /// The default is false.</value>
        public bool AutoGenerateOrderByClause
        {
            get
            {
                return autoGenerateOrderByClause;
            }
            set
            {
                if (autoGenerateOrderByClause != value)
                {
                    autoGenerateOrderByClause = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that enables the output that is retrieved from the entity data source's query method to be filtered.
        /// </summary>
        /// <value>true if the data retrieved from the entity data source filters results; otherwise, false.
        /// The default is false.</value>
        public bool AutoGenerateWhereClause
        {
            get
            {
                return autoGenerateWhereClause;
            }
            set
            {
                if (autoGenerateWhereClause != value)
                {
                    autoGenerateWhereClause = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that allows data to be retrieved in pages.
        /// </summary>
        /// <value>true if the ability to retrieve data in pages is enabled; otherwise, false. The default is true.</value>
        public bool AutoPage
        {
            get
            {
                return autoPage;
            }
            set
            {
                if (autoPage != value)
                {
                    autoPage = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that enables results from the entity data source's query method to be sorted.
        /// </summary>
        /// <value>true if the data retrieved from the entity data source orders results; otherwise, false.
        /// The default is true.</value>
        public bool AutoSort
        {
            get
            {
                return autoSort;
            }
            set
            {
                if (autoSort != value)
                {
                    autoSort = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that enables data to be inserted through the entity data source control.
        /// </summary>
        /// <value>true if the ability to insert data is enabled; otherwise, false. The default is true.</value>
        public bool EnableInsert
        {
            get
            {
                return enableInsert;
            }
            set
            {
                if (enableInsert != value)
                {
                    enableInsert = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that enables data to be updated through the entity data source control.
        /// </summary>
        /// <value>true if the ability to update data is enabled; otherwise, false. The default is true.</value>
        public bool EnableUpdate
        {
            get
            {
                return enableUpdate;
            }
            set
            {
                if (enableUpdate != value)
                {
                    enableUpdate = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that enables data to be deleted through the entity data source control.
        /// </summary>
        /// <value>true if the ability to delete data is enabled; otherwise, false. The default is true.</value>
        public bool EnableDelete
        {
            get
            {
                return enableDelete;
            }
            set
            {
                if (enableDelete != value)
                {
                    enableDelete = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether you can insert data into the underlying data storage object that is represented by the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> object.
        /// </summary>
        /// <value><c>true</c>, if you can insert data; otherwise, <c>false</c>.</value>
        public override bool CanInsert
        {
            get
            {
                // Editing is allowed only for table queries. Other queries have no table to insert
                // into, update or delete from.
                return EnableInsert && IsTableQuery;
            }
        }

        /// <summary>
        /// Gets a value indicating whether you can update data in the underlying data storage object that is represented by the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> object.
        /// </summary>
        /// <value><c>true</c>, if you can update the data; otherwise, <c>false</c>.</value>
        public override bool CanUpdate
        {
            get
            {
                return EnableUpdate && IsTableQuery;
            }
        }

        /// <summary>
        /// Gets a value indicating whether you can remove data from the underlying data storage object that is represented by the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> object.
        /// </summary>
        /// <value><c>true</c>, if you can delete data; otherwise, <c>false</c>.</value>
        public override bool CanDelete
        {
            get
            {
                return EnableDelete && IsTableQuery;
            }
        }

        /// <summary>
        /// Gets a value indicating whether you can retrieve data from the underlying data storage object one page of records at a time.
        /// </summary>
        /// <value><c>true</c>, if you can retrieve data one page of records at a time; otherwise, <c>false</c>.</value>
        public override bool CanPage
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether you can sort the data in the underlying data storage object that is represented by the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> object.
        /// </summary>
        /// <value><c>true</c>, if you can sort data; otherwise, <c>false</c>.</value>
        public override bool CanSort
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the total number of rows in the underlying data storage object can be obtained.
        /// </summary>
        /// <value><c>true</c>, if the total number of rows can be retrieved; otherwise, <c>false</c>. The default is <c>false</c>.</value>
        public override bool CanRetrieveTotalRowCount
        {
            get
            {
                if (IsTableQuery)
                {
                    return true;
                }

                // Other queries can report a total when they expose a TotalItemCount parameter.
                // They can also do so when paging happens client-side, because the paged view then
                // knows the full count.
                return HasCompatibleParameter(EntityParameterMask.TotalItemCount) || !IsServerPagingEnabled;
            }
        }

        /// <summary>
        /// Gets an object used to bind parameters to the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.QueryName"/> property in the <see cref="SelleZo.Sequence.Data.DataContext"/>.
        /// </summary>
        /// <value>A <see cref="System.Web.UI.WebControls.ParameterCollection"/> object that is used to bind parameters to <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.QueryName"/> in the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.DataContext"/>.</value>
        public ParameterCollection DeleteParameters
        {
            get
            {
                if (deleteParameters == null)
                {
                    deleteParameters = new ParameterCollection();
                }
                return deleteParameters;
            }
        }

        /// <summary>
        /// Gets an object used to bind parameters to the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.QueryName"/> property in the <see cref="SelleZo.Sequence.Data.DataContext"/>.
        /// </summary>
        /// <value>A <see cref="System.Web.UI.WebControls.ParameterCollection"/> object that is used to bind parameters to <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.QueryName"/> in the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.DataContext"/>.</value>
        public ParameterCollection InsertParameters
        {
            get
            {
                if (insertParameters == null)
                {
                    insertParameters = new ParameterCollection();
                }
                return insertParameters;
            }
        }

        /// <summary>
        /// Gets or sets the order-by clause applied to the <see cref="SelleZo.Sequence.Data.DataContext"/> object when return is true.
        /// </summary>
        /// <value>The order-by clause applied to the data context object.
        /// The default is <see cref="System.String.Empty"/>.</value>
        public string OrderBy
        {
            get
            {
                return orderBy ?? string.Empty;
            }
            set
            {
                if (orderBy != value)
                {
                    orderBy = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets the collection of parameters that is used to define the order-by clause in the
        /// <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.OrderBy"/> property of an <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> object.
        /// </summary>
        /// <value>A collection of <see cref="System.Web.UI.WebControls.Parameter"/> objects that are used to create order- by clauses on a data context object.
        /// The collection is empty if no parameters are defined.</value>
        public ParameterCollection OrderByParameters
        {
            get
            {
                if (orderByParameters == null)
                {
                    orderByParameters = new ParameterCollection();
                    // Changes to these parameters raise DataSourceViewChanged, so bound controls
                    // rebind. Collections created after tracking has begun start tracking
                    // themselves, so their changes are saved too.
                    orderByParameters.ParametersChanged += OnParametersChanged;
                    if (isTrackingViewState)
                    {
                        ((IStateManager)orderByParameters).TrackViewState();
                    }
                }
                return orderByParameters;
            }
        }

        /// <summary>
        /// Gets an object used to bind parameters to the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.QueryName"/> property in the <see cref="SelleZo.Sequence.Data.DataContext"/>.
        /// </summary>
        /// <value>A <see cref="System.Web.UI.WebControls.ParameterCollection"/> object that is used to bind parameters to <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.QueryName"/> in the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.DataContext"/>.</value>
        public ParameterCollection UpdateParameters
        {
            get
            {
                if (updateParameters == null)
                {
                    updateParameters = new ParameterCollection();
                }
                return updateParameters;
            }
        }

        /// <summary>
        /// Gets or sets the where clause applied to the <see cref="SelleZo.Sequence.Data.DataContext"/> object when return is true.
        /// </summary>
        /// <value>The where clause applied to the data context object.
        /// The default is <see cref="System.String.Empty"/>.</value>
        public string Where
        {
            get
            {
                return where ?? string.Empty;
            }
            set
            {
                if (where != value)
                {
                    where = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets the collection of parameters that is used to define the where clause in the
        /// <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.Where"/> property of an <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> object.
        /// </summary>
        /// <value>A collection of <see cref="System.Web.UI.WebControls.Parameter"/> objects that are used to create where clauses on a data context object.
        /// The collection is empty if no parameters are defined.</value>
        public ParameterCollection WhereParameters
        {
            get
            {
                if (whereParameters == null)
                {
                    whereParameters = new ParameterCollection();
                    whereParameters.ParametersChanged += OnParametersChanged;
                    if (isTrackingViewState)
                    {
                        ((IStateManager)whereParameters).TrackViewState();
                    }
                }
                return whereParameters;
            }
        }

        #region NonLINQ properties

        /// <summary>
        /// Gets a value indicating whether the filter expression can be obtained.
        /// </summary>
        /// <value><c>true</c>, if the filter expression can be obtained; otherwise, <c>false</c>.</value>
        public bool CanFilter
        {
            get
            {
                return HasCompatibleParameter(EntityParameterMask.Filter);
            }
        }

        /// <summary>
        /// Gets or sets the filter expression applied to the query method contained in the <see cref="SelleZo.Sequence.Data.DataContext"/> object when <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.CanFilter"/> is <c>true</c>.
        /// </summary>
        /// <value>The filter expression applied to the query method retrieved from the data context object. The default is <see cref="System.String.Empty"/>.</value>
        public string Filter
        {
            get
            {
                return filter ?? string.Empty;
            }
            set
            {
                if (filter != value)
                {
                    filter = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        private string filter;

        /// <summary>
        /// Gets or sets the anonymous type selection applied to the query method contained in the <see cref="SelleZo.Sequence.Data.DataContext"/> object when return is true.
        /// </summary>
        /// <value>The anonymous type selection applied to the query method retrieved from the data context object. The default is <see cref="System.String.Empty"/>.</value>
        public string SelectNew
        {
            get
            {
                return selectNew ?? string.Empty;
            }
            set
            {
                if (selectNew != value)
                {
                    selectNew = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        private string selectNew;

        /// <summary>
        /// Gets the collection of parameters that is used to define the anonymous type selection in the
        /// <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.SelectNew"/> property of an <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> object.
        /// </summary>
        /// <value>A collection of <see cref="System.Web.UI.WebControls.Parameter"/> objects that are used to create select clauses on a data context object.
        /// The collection is empty if no parameters are defined.</value>
        public ParameterCollection SelectNewParameters
        {
            get
            {
                if (selectNewParameters == null)
                {
                    selectNewParameters = new ParameterCollection();
                    selectNewParameters.ParametersChanged += OnParametersChanged;
                    if (isTrackingViewState)
                    {
                        ((IStateManager)selectNewParameters).TrackViewState();
                    }
                }
                return selectNewParameters;
            }
        }

        /// <summary>
        /// Gets or sets a value that enables a set of the query's original result
        /// values to be stored in view state so that updates and deletes can be properly managed across round trips.
        /// </summary>
        /// <value>true if the set of original values should be maintained; otherwise, false.
        /// The default is false.</value>
        public bool StoreOriginalValuesInViewState
        {
            get
            {
                return storeOriginalValuesInViewState;
            }
            set
            {
                if (storeOriginalValuesInViewState != value)
                {
                    storeOriginalValuesInViewState = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the group-by clause applied to the <see cref="SelleZo.Sequence.Data.DataContext"/> object when return is true.
        /// </summary>
        /// <value>The group-by clause applied to the <see cref="SelleZo.Sequence.Data.DataContext"/> object. The default is <see cref="System.String.Empty"/>.</value>
        public string GroupBy
        {
            get
            {
                return groupBy ?? string.Empty;
            }
            set
            {
                if (groupBy != value)
                {
                    groupBy = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets the collection of parameters that is used to define the group-by clause in the
        /// <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.GroupBy"/> property of an <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> object.
        /// </summary>
        /// <value>A collection of <see cref="System.Web.UI.WebControls.Parameter"/> objects that are used to create group-by clauses on a data context object.
        /// The collection is empty if no parameters are defined.</value>
        public ParameterCollection GroupByParameters
        {
            get
            {
                if (groupByParameters == null)
                {
                    groupByParameters = new ParameterCollection();
                    groupByParameters.ParametersChanged += OnParametersChanged;
                    if (isTrackingViewState)
                    {
                        ((IStateManager)groupByParameters).TrackViewState();
                    }
                }
                return groupByParameters;
            }
        }

        /// <summary>
        /// Gets or sets the order-by clause applied to the <see cref="SelleZo.Sequence.Data.DataContext"/> object ordering the
        /// groups created by the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.GroupBy"/> property when return is true.
        /// </summary>
        /// <value>The order-by clause applied to the data context object ordering
        /// the groups created by the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.GroupBy"/>. The default is <see cref="System.String.Empty"/>.</value>
        public string OrderGroupsBy
        {
            get
            {
                return orderGroupsBy ?? string.Empty;
            }
            set
            {
                if (orderGroupsBy != value)
                {
                    orderGroupsBy = value;
                    OnDataSourceViewChanged();
                }
            }
        }

        /// <summary>
        /// Gets the collection of parameters that is used to define the order-by clause in the
        /// <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.OrderGroupsBy"/> property of an <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView"/> object.
        /// </summary>
        /// <value>A collection of <see cref="System.Web.UI.WebControls.Parameter"/> objects that are used to create order- by clauses on a data context object.
        /// The collection is empty if no parameters are defined.</value>
        public ParameterCollection OrderGroupsByParameters
        {
            get
            {
                if (orderGroupsByParameters == null)
                {
                    orderGroupsByParameters = new ParameterCollection();
                    orderGroupsByParameters.ParametersChanged += OnParametersChanged;
                    if (isTrackingViewState)
                    {
                        ((IStateManager)orderGroupsByParameters).TrackViewState();
                    }
                }
                return orderGroupsByParameters;
            }
        }

        #endregion NonLINQ properties

        private string queryName;
        private bool autoGenerateOrderByClause;
        private bool autoGenerateWhereClause;
        private bool autoPage;
        private bool autoSort;
        private ParameterCollection deleteParameters;
        private ParameterCollection insertParameters;
        private string orderBy;
        private ParameterCollection orderByParameters;
        private ParameterCollection updateParameters;
        private string where;
        private ParameterCollection whereParameters;
        private EntityDataSource owner;
        private DataContext dataContext;

        private EntityQuery declaredQueryType;
        private bool isContextCreatedUsingDataManager;
        private EntityType elementType;
        private Hashtable viewStateOriginalValues;
        private HttpContext httpContext;

        private bool storeOriginalValuesInViewState;
        private string groupBy;
        private ParameterCollection groupByParameters;
        private string orderGroupsBy;
        private ParameterCollection orderGroupsByParameters;
        private ParameterCollection selectNewParameters;
        private bool isTrackingViewState;

        /// <summary>
        /// Gets a value indicating whether the query uses the table syntax.
        /// </summary>
        /// <value><c>true</c> if the query uses the table syntax; otherwise, <c>false</c>.</value>
        public bool IsTableQuery
        {
            get
            {
                return DeclaredQueryType.DataSource.TypeKind == EntityDataSourceTypeKind.Table;
            }
        }

        internal DataContext DataContext
        {
            get
            {
                if (dataContext == null)
                {
                    dataContext = CreateDataContext();
                }
                return dataContext;
            }
        }

        internal EntityQuery DeclaredQueryType
        {
            get
            {
                // The query is resolved once and cached. OnQueryChanged clears the cache whenever
                // QueryName changes. The name is read from the owner, not from this view's
                // QueryName.
                if (declaredQueryType == null)
                {
                    string name = owner.QueryName;
                    // An empty query name is rejected before any context is created.
                    if (string.IsNullOrEmpty(name))
                    {
                        throw ThrowUtilEx.EntityDataSourceViewQueryNameMustBeSet();
                    }

                    DataContext dataContext = DataContext;
                    if (dataContext == null)
                    {
                        throw ThrowUtilEx.EntityDataSourceDataContextExpected(owner.ID);
                    }

                    declaredQueryType = dataContext.EntityModel.GetQuery((EntityName)owner.QueryName);
                    if (declaredQueryType == null)
                    {
                        throw ThrowUtilEx.EntityDataSourceQueryDoesNotExist(name, owner.ID);
                    }
                }

                return declaredQueryType;
            }
        }

        internal EntityQuery QueryType
        {
            get
            {
                // A projection makes the element type dynamic, so no declared query type is
                // reported for it.
                return string.IsNullOrEmpty(SelectNew) ? DeclaredQueryType : null;
            }
        }

        private EntityType ElementType
        {
            get
            {
                if (elementType == null)
                {
                    elementType = DeclaredQueryType.ElementType;
                }
                return elementType;
            }
        }

        private bool IsServerPagingEnabled
        {
            get
            {
                // A table query always pages on the server. Other queries do so only when they
                // declare a PageSize parameter together with some way to locate the page: a start
                // index, a zero-based page index or a one-based page index.
                return IsTableQuery || (HasCompatibleParameter(EntityParameterMask.PageSize) && (HasCompatibleParameter(EntityParameterMask.StartItemIndex) || HasCompatibleParameter(EntityParameterMask.PageIndex) || HasCompatibleParameter(EntityParameterMask.PageIndexOneBased)));
            }
        }

        /// <summary>
        /// Occurs when a data context has been successfully created but not yet cached for this view.
        /// </summary>
        public event EventHandler<EntityDataSourceContextEventArgs> ContextCreating
        {
            add { Events.AddHandler(EventDataContextCreating, value); }
            remove { Events.RemoveHandler(EventDataContextCreating, value); }
        }

        /// <summary>
        /// Occurs after a data context has been completely created.
        /// </summary>
        public event EventHandler<EntityDataSourceStatusEventArgs> ContextCreated
        {
            add { Events.AddHandler(EventDataContextCreated, value); }
            remove { Events.RemoveHandler(EventDataContextCreated, value); }
        }

        /// <summary>
        /// Occurs when the data context is about to be disposed.
        /// </summary>
        public event EventHandler<EntityDataSourceDisposeEventArgs> ContextDisposing
        {
            add { Events.AddHandler(EventDataContextDisposing, value); }
            remove { Events.RemoveHandler(EventDataContextDisposing, value); }
        }

        /// <summary>
        /// Occurs after a delete operation has finished.
        /// </summary>
        public event EventHandler<EntityDataSourceStatusEventArgs> Deleted
        {
            add { Events.AddHandler(EventDeleted, value); }
            remove { Events.RemoveHandler(EventDeleted, value); }
        }

        /// <summary>
        /// Occurs before a delete operation is performed.
        /// </summary>
        public event EventHandler<EntityDataSourceDeleteEventArgs> Deleting
        {
            add { Events.AddHandler(EventDeleting, value); }
            remove { Events.RemoveHandler(EventDeleting, value); }
        }

        /// <summary>
        /// Occurs after an insert operation has finished.
        /// </summary>
        public event EventHandler<EntityDataSourceStatusEventArgs> Inserted
        {
            add { Events.AddHandler(EventInserted, value); }
            remove { Events.RemoveHandler(EventInserted, value); }
        }

        /// <summary>
        /// Occurs before an insert operation is performed.
        /// </summary>
        public event EventHandler<EntityDataSourceInsertEventArgs> Inserting
        {
            add { Events.AddHandler(EventInserting, value); }
            remove { Events.RemoveHandler(EventInserting, value); }
        }

        /// <summary>
        /// Occurs when the entity data has been retrieved.
        /// </summary>
        public event EventHandler<EntityDataSourceStatusEventArgs> Selected
        {
            add { Events.AddHandler(EventSelected, value); }
            remove { Events.RemoveHandler(EventSelected, value); }
        }

        /// <summary>
        /// Occurs before entity data is retrieved.
        /// </summary>
        public event EventHandler<EntityDataSourceSelectEventArgs> Selecting
        {
            add { Events.AddHandler(EventSelecting, value); }
            remove { Events.RemoveHandler(EventSelecting, value); }
        }

        /// <summary>
        /// Occurs after an update operation has finished.
        /// </summary>
        public event EventHandler<EntityDataSourceStatusEventArgs> Updated
        {
            add { Events.AddHandler(EventUpdated, value); }
            remove { Events.RemoveHandler(EventUpdated, value); }
        }

        /// <summary>
        /// Occurs before an update operation is performed.
        /// </summary>
        public event EventHandler<EntityDataSourceUpdateEventArgs> Updating
        {
            add { Events.AddHandler(EventUpdating, value); }
            remove { Events.RemoveHandler(EventUpdating, value); }
        }

        /// <summary>
        /// Retrieves data from the underlying data storage object using the specified arguments.
        /// </summary>
        /// <param name="arguments">A <see cref="System.Web.UI.DataSourceSelectArguments"/> object that contains information used to retrieve data.</param>
        /// <returns>An <see cref="System.Collections.IEnumerable"/> collection of data approriate for the data source view.</returns>
        public IEnumerable Select(DataSourceSelectArguments arguments)
        {
            return ExecuteSelect(arguments);
        }

        /// <summary>
        /// Performs an insert operation on the underlying data storage retrieved by the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.Select"/> method using the specified values.
        /// </summary>
        /// <param name="values">An <see cref="System.Collections.IDictionary"/> object containing the values used to update the data object.</param>
        /// <returns>The number of data records inserted.</returns>
        public int Insert(IDictionary values)
        {
            return ExecuteInsert(values);
        }

        /// <summary>
        /// Performs an update operation on the underlying data storage retrieved by the  <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.Select"/> method using the specified keys and values.
        /// </summary>
        /// <param name="keys">An <see cref="System.Collections.IDictionary"/> object that holds the keys used to retrieve a specific record to update.</param>
        /// <param name="values">An <see cref="System.Collections.IDictionary"/> object containing the new values used to update the data object.</param>
        /// <param name="oldValues">An <see cref="System.Collections.IDictionary"/> object containing the primary key values of the data object being updated.</param>
        /// <returns>The number of data records updated.</returns>
        public int Update(IDictionary keys, IDictionary values, IDictionary oldValues)
        {
            return ExecuteUpdate(keys, values, oldValues);
        }

        /// <summary>
        /// Performs a delete operation on the underlying data storage retrieved by the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.Select"/> method using the specified keys.
        /// </summary>
        /// <param name="keys">An <see cref="System.Collections.IDictionary"/> object that holds the keys used to retrieve a specific record to delete.</param>
        /// <param name="oldValues">An <see cref="System.Collections.IDictionary"/> object containing the values of the data object being deleted.</param>
        /// <returns>The number of data records removed.</returns>
        public int Delete(IDictionary keys, IDictionary oldValues)
        {
            return ExecuteDelete(keys, oldValues);
        }

        internal void ReleaseDataContextInternal()
        {
            ReleaseDataContext();
        }

        /// <summary>
        /// Retrieves data from the underlying data storage object using the specified arguments.
        /// </summary>
        /// <param name="arguments">A <see cref="System.Web.UI.DataSourceSelectArguments"/> object that contains information used to retrieve data.</param>
        /// <returns>An <see cref="System.Collections.IEnumerable"/> collection of data approriate for the data source view.</returns>
        protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
        {
            IEnumerable queryResult = null;

            if (IsTableQuery)
            {
                queryResult = ExecuteLinqSelect(arguments);
            }
            else
            {
                queryResult = ExecuteNonLinqSelect(arguments);
            }

            return queryResult;
        }

        /// <summary>
        /// Performs an insert operation on the underlying data storage retrieved by the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.Select"/> method using the specified values.
        /// </summary>
        /// <param name="values">An <see cref="System.Collections.IDictionary"/> object containing the values used to update the data object.</param>
        /// <returns>The number of data records inserted.</returns>
        protected override int ExecuteInsert(IDictionary values)
        {
            // An empty or null value set inserts nothing, and 0 is returned without raising any
            // event.
            if (values == null || values.Count == 0)
            {
                return 0;
            }

            ValidateInsertSupported(values);

            EntityDataSourceInsertEventArgs insertEventArgs = null;
            IEntityTable entityTable = GetTable();
            object newDataObject = null;

            // Only validation failures while building the object reach Inserting with the
            // exception. If a handler marks it handled, the insert reports -1 instead of throwing.
            // Any other exception propagates unchanged.
            try
            {
                newDataObject = BuildInsertDataObject(entityTable, values);
            }
            catch (EntityDataSourceValidationException ex)
            {
                insertEventArgs = new EntityDataSourceInsertEventArgs(ex);
                OnInserting(insertEventArgs);

                if (insertEventArgs.ExceptionHandled)
                {
                    return -1;
                }
                else
                {
                    throw;
                }
            }

            // Handlers may replace NewObject, and the object inserted is the one on the event
            // args, not the one built here. Cancelling returns -1 without touching the store.
            insertEventArgs = new EntityDataSourceInsertEventArgs(newDataObject);
            OnInserting(insertEventArgs);

            if (insertEventArgs.Cancel)
            {
                return -1;
            }

            EntityDataSourceStatusEventArgs statusEventArgs = null;

            // Failures during submit are reported through Inserted. The return value is -1 if a
            // handler marked the exception handled, and the exception is rethrown otherwise.
            try
            {
                InsertDataObject(entityTable, insertEventArgs.NewObject);
            }
            catch (Exception ex)
            {
                statusEventArgs = new EntityDataSourceStatusEventArgs(ex);
                OnInserted(statusEventArgs);

                if (statusEventArgs.ExceptionHandled)
                {
                    return -1;
                }
                else
                {
                    throw;
                }
            }

            statusEventArgs = new EntityDataSourceStatusEventArgs(insertEventArgs.NewObject);
            OnInserted(statusEventArgs);

            return 1;
        }

        /// <summary>
        /// Performs an update operation on the underlying data storage retrieved by the  <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.Select"/> method using the specified keys and values.
        /// </summary>
        /// <param name="keys">An <see cref="System.Collections.IDictionary"/> object that holds the keys used to retrieve a specific record to update.</param>
        /// <param name="values">An <see cref="System.Collections.IDictionary"/> object containing the new values used to update the data object.</param>
        /// <param name="oldValues">An <see cref="System.Collections.IDictionary"/> object containing the primary key values of the data object being updated.</param>
        /// <returns>The number of data records updated.</returns>
        protected override int ExecuteUpdate(IDictionary keys, IDictionary values, IDictionary oldValues)
        {
            ValidateUpdateSupported(keys, values, oldValues);

            IEntityTable entityTable = DataContext.GetTable(QueryName);

            EntityDataSourceUpdateEventArgs updateEventArgs = null;
            object newDataObject;
            object originalDataObject;

            try
            {
                BuildUpdateDataObjects(entityTable, keys, values, oldValues, out newDataObject, out originalDataObject);
            }
            catch (EntityDataSourceValidationException ex)
            {
                updateEventArgs = new EntityDataSourceUpdateEventArgs(ex);
                OnUpdating(updateEventArgs);

                if (updateEventArgs.ExceptionHandled)
                {
                    return -1;
                }
                else
                {
                    throw;
                }
            }

            // Handlers may swap either object. The update uses the original and new objects taken
            // from the event args.
            updateEventArgs = new EntityDataSourceUpdateEventArgs(originalDataObject, newDataObject);
            OnUpdating(updateEventArgs);

            if (updateEventArgs.Cancel)
            {
                return -1;
            }

            EntityDataSourceStatusEventArgs statusEventArgs = null;

            try
            {
                UpdateDataObject(entityTable, updateEventArgs.OriginalObject, updateEventArgs.NewObject);
            }
            catch (Exception ex)
            {
                statusEventArgs = new EntityDataSourceStatusEventArgs(ex);
                OnUpdated(statusEventArgs);

                if (statusEventArgs.ExceptionHandled)
                {
                    return -1;
                }
                else
                {
                    throw;
                }
            }

            statusEventArgs = new EntityDataSourceStatusEventArgs(updateEventArgs.NewObject);
            OnUpdated(statusEventArgs);

            return 1;
        }

        /// <summary>
        /// Performs a delete operation on the underlying data storage retrieved by the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.Select"/> method using the specified keys.
        /// </summary>
        /// <param name="keys">An <see cref="System.Collections.IDictionary"/> object that holds the keys used to retrieve a specific record to delete.</param>
        /// <param name="oldValues">An <see cref="System.Collections.IDictionary"/> object containing the values of the data object being deleted.</param>
        /// <returns>The number of data records removed.</returns>
        protected override int ExecuteDelete(IDictionary keys, IDictionary oldValues)
        {
            ValidateDeleteSupported(keys, oldValues);

            IEntityTable entityTable = GetTable();

            EntityDataSourceDeleteEventArgs deleteEventArgs = null;
            object originalDataObject;

            try
            {
                originalDataObject = BuildDeleteDataObject(entityTable, keys, oldValues);
            }
            catch (EntityDataSourceValidationException ex)
            {
                deleteEventArgs = new EntityDataSourceDeleteEventArgs(ex);
                OnDeleting(deleteEventArgs);

                if (deleteEventArgs.ExceptionHandled)
                {
                    return -1;
                }
                else
                {
                    throw;
                }
            }

            // Handlers may replace OriginalObject, and that object is what gets deleted.
            deleteEventArgs = new EntityDataSourceDeleteEventArgs(originalDataObject);
            OnDeleting(deleteEventArgs);

            if (deleteEventArgs.Cancel)
            {
                return -1;
            }

            EntityDataSourceStatusEventArgs statusEventArgs = null;

            try
            {
                DeleteDataObject(entityTable, deleteEventArgs.OriginalObject);
            }
            catch (Exception ex)
            {
                statusEventArgs = new EntityDataSourceStatusEventArgs(ex);
                OnDeleted(statusEventArgs);

                if (statusEventArgs.ExceptionHandled)
                {
                    return -1;
                }
                else
                {
                    throw;
                }
            }

            statusEventArgs = new EntityDataSourceStatusEventArgs(deleteEventArgs.OriginalObject);
            OnDeleted(statusEventArgs);

            return 1;
        }

        #region Data

        private DataContext CreateDataContext()
        {
            DataContext dataContext = null;

            // A Creating handler may supply its own context. Only when it does not is the context
            // taken from an enclosing DataManagerControl, which is then recorded as owning it.
            try
            {
                EntityDataSourceContextEventArgs contextArgs = new EntityDataSourceContextEventArgs();
                OnDataContextCreating(contextArgs);

                dataContext = contextArgs.DataContext;
                if (dataContext == null)
                {
                    // See if the data context parent has been changed via a DataManager
                    DataManagerControl parent = DataManagerControl.GetCurrent(owner);
                    if (parent != null)
                    {
                        dataContext = parent.GetDataContextInternal(owner);
                        isContextCreatedUsingDataManager = true;
                    }
                }
            }
            catch (Exception ex)
            {
                EntityDataSourceStatusEventArgs statusEventArgs = new EntityDataSourceStatusEventArgs(ex);
                OnDataContextCreated(statusEventArgs);
                if (!statusEventArgs.ExceptionHandled)
                {
                    throw;
                }
            }

            return dataContext;
        }

        private void ReleaseDataContext()
        {
            if (dataContext != null)
            {
                // A context supplied by a DataManagerControl belongs to that manager and is never
                // disposed here. A handler can also cancel disposal of a locally created context.
                if (!isContextCreatedUsingDataManager)
                {
                    EntityDataSourceDisposeEventArgs disposeEventArgs = new EntityDataSourceDisposeEventArgs(dataContext);
                    OnDataContextDisposing(disposeEventArgs);

                    if (!disposeEventArgs.Cancel)
                    {
                        var disposableContext = dataContext as IDisposable;
                        if (disposableContext != null)
                        {
                            // Dispose the data context if it is disposable
                            disposableContext.Dispose();
                        }
                    }
                }
            }
        }

        private IEnumerable ExecuteLinqSelect(DataSourceSelectArguments arguments)
        {
            Guard.ArgumentNotNull("arguments", arguments);

            // Each select discards any stored original values.
            viewStateOriginalValues = null;

            IDictionary<string, object> whereDictionary = GetParameterValues(WhereParameters);
            IOrderedDictionary orderByDictionary = GetOrderedParameterValues(OrderByParameters);
            IDictionary<string, object> groupByDictionary = GetParameterValues(GroupByParameters);
            IDictionary<string, object> orderGroupsByDictionary = GetParameterValues(OrderGroupsByParameters);
            IDictionary<string, object> selectNewDictionary = GetParameterValues(SelectNewParameters);
            EntityDataSourceSelectEventArgs selectEventArgs = new EntityDataSourceSelectEventArgs(arguments, whereDictionary, orderByDictionary, groupByDictionary, orderGroupsByDictionary, selectNewDictionary);
            OnSelecting(selectEventArgs);

            if (selectEventArgs.Cancel)
            {
                return null;
            }

            bool isTableQuery = IsTableQuery;
            // Grouping is rejected for table queries before the query runs.
            RaiseUnsupportedCapabilitiesError(selectEventArgs, isTableQuery);

            IEntityQuery entityQuery = GetQuery();

            IEnumerable queryResult = null;

            // The element type is put in scope while the query runs and is built, and released
            // afterwards.
            using (EntityTypeScope.Create(this.ElementType))
            {
                queryResult = ExecuteSelectQuery(selectEventArgs, entityQuery);
            }

            return queryResult;
        }

        private IEnumerable ExecuteSelectQuery(EntityDataSourceSelectEventArgs selectEventArgs, IQueryable query)
        {
            IList queryViewResult = null;

            try
            {
                // The order of the steps matters: filter, then declared ordering, then projection,
                // then the caller's sort and paging. Paging must come last so Skip/Take act on the
                // filtered and sorted rows.
                query = ExecuteWhereExpressions(query, selectEventArgs.WhereParameters);
                query = ExecuteOrderByExpressions(query, selectEventArgs.OrderByParameters);
                query = ExecuteSelectNewExpressions(query, selectEventArgs.SelectParameters);
                query = ExecuteSelectAutoSortAndPage(query, selectEventArgs.Arguments);

                queryViewResult = EntityDataSourceUtility.ToList(query);

                // Each plain value member's values are kept per row, so an update or delete after
                // a postback can find the row's original values by its keys.
                if (StoreOriginalValuesInViewState && string.IsNullOrEmpty(SelectNew))
                {
                    viewStateOriginalValues = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    foreach (EntityProperty member in ElementType.Members)
                    {
                        if (!member.IsAssociation && member.ClrType.IsSerializable)
                        {
                            ArrayList values = new ArrayList(queryViewResult.Count);
                            foreach (object row in queryViewResult)
                            {
                                values.Add(member.ClrMember.GetValue(row));
                            }
                            viewStateOriginalValues[member.Name] = values;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                queryViewResult = null;
                EntityDataSourceStatusEventArgs statusEventArgs = new EntityDataSourceStatusEventArgs(ex);
                OnSelected(statusEventArgs);

                if (!statusEventArgs.ExceptionHandled)
                {
                    throw;
                }
            }
            finally
            {
                // The finally block raises Selected exactly once, on success. When the query
                // failed and a handler absorbed the exception, queryViewResult is null and no
                // second Selected event fires.
                if (queryViewResult != null)
                {
                    int totalRowCount = -1;
                    // When the caller asked for a total, the count computed during auto paging is
                    // used. With paging off, the row count of the whole result is the total.
                    // Otherwise -1 reports that no total is known.
                    if (selectEventArgs.Arguments.RetrieveTotalRowCount)
                    {
                        totalRowCount = selectEventArgs.Arguments.TotalRowCount;
                    }
                    else if (!AutoPage)
                    {
                        // Manually set total count
                        totalRowCount = queryViewResult.Count;
                    }

                    EntityDataSourceStatusEventArgs statusEventArgs = new EntityDataSourceStatusEventArgs(queryViewResult, totalRowCount);
                    OnSelected(statusEventArgs);
                }
            }

            return CreateSelectResult(queryViewResult, DeclaredQueryType);
        }

        private IQueryable ExecuteWhereExpressions(IQueryable query, IDictionary<string, object> whereValues)
        {
            string whereQuery = null;
            IDictionary<string, object> whereParameterValues = null;

            // With AutoGenerateWhereClause on, each non-empty parameter becomes an equality test
            // joined by AND, using positional placeholders. For example, City=Oslo and Id=7 yield
            // "City == @p0 AND Id == @p1". Names or values that are null or empty are skipped and
            // do not use an index.
            if (AutoGenerateWhereClause)
            {
                // An explicit Where and a generated clause cannot be combined, so setting both is
                // rejected.
                if (!string.IsNullOrEmpty(Where))
                {
                    throw ThrowUtilEx.EntityDataSourceDoesNotSupportWhereWhenAutoGenerateWhereClauseIsTrue(owner.ID);
                }

                if (whereValues != null && whereValues.Count > 0)
                {
                    whereParameterValues = new Dictionary<string, object>(whereValues.Count);
                    StringBuilder whereRepository = new StringBuilder();

                    int parameterIndex = 0;
                    foreach (var entry in whereValues)
                    {
                        string parameterName = entry.Key;
                        string parameterValue = entry.Value == null ? null : entry.Value.ToString();

                        if (!string.IsNullOrEmpty(parameterName) && !string.IsNullOrEmpty(parameterValue))
                        {
                            string indexedParameterName = "@p" + parameterIndex++;
                            if (whereRepository.Length > 0)
                            {
                                whereRepository.Append(" AND ");
                            }

                            whereRepository.Append(parameterName);
                            whereRepository.Append(" == ");
                            whereRepository.Append(indexedParameterName);

                            whereParameterValues.Add(indexedParameterName, entry.Value);
                        }
                    }

                    // If every parameter was skipped, the builder is empty and no Where is
                    // applied.
                    whereQuery = whereRepository.ToString();
                }
            }
            else
            {
                whereQuery = Where;
                // A hand-written Where refers to parameters as @Name, so the keys are prefixed to
                // match.
                whereParameterValues = EscapeParameterKeys(whereValues);
            }

            if (!string.IsNullOrEmpty(whereQuery))
            {
                query = query.Where(DeclaredQueryType, whereQuery, whereParameterValues);
            }

            return query;
        }

        private IQueryable ExecuteOrderByExpressions(IQueryable query, IOrderedDictionary orderByOrderedValues)
        {
            string orderByQuery = null;
            IDictionary<string, object> orderByParameterValues = null;

            // In generated mode, each non-empty parameter value is itself an order-by term, such
            // as "Name desc". These are joined with commas in the declared order of the
            // parameters. Each term is checked first, because it is inserted into the expression
            // text as-is.
            if (AutoGenerateOrderByClause)
            {
                // An explicit OrderBy and a generated clause cannot be combined.
                if (!string.IsNullOrEmpty(OrderBy))
                {
                    throw ThrowUtilEx.EntityDataSourceDoesNotSupportOrderByWhenAutoGenerateOrderByClauseIsTrue(owner.ID);
                }

                if (orderByOrderedValues != null && orderByOrderedValues.Count > 0)
                {
                    StringBuilder orderByValues = new StringBuilder();

                    foreach (DictionaryEntry entry in orderByOrderedValues)
                    {
                        // Generated order-by values must be strings. Any other value type makes
                        // this cast throw.
                        string orderByValue = (string)entry.Value;

                        if (!string.IsNullOrEmpty(orderByValue))
                        {
                            string orderByParameter = (string)entry.Key;
                            ValidateOrderByParameter(orderByParameter, orderByValue);

                            if (orderByValues.Length > 0)
                            {
                                orderByValues.Append(", ");
                            }

                            orderByValues.Append(orderByValue);
                        }
                    }

                    orderByQuery = orderByValues.ToString();
                }
            }
            else
            {
                orderByQuery = OrderBy;
                orderByParameterValues = EscapeParameterKeys(EntityDataSourceUtility.GetParameterValues(orderByOrderedValues));
            }

            if (!string.IsNullOrEmpty(orderByQuery))
            {
                query = query.OrderBy(DeclaredQueryType, orderByQuery, orderByParameterValues);
            }

            return query;
        }

        private IQueryable ExecuteSelectNewExpressions(IQueryable query, IDictionary<string, object> selectValues)
        {
            string selectNewQuery = SelectNew;

            if (!string.IsNullOrEmpty(selectNewQuery))
            {
                query = query.Select(DeclaredQueryType, selectNewQuery, EscapeParameterKeys(selectValues));
            }

            return query;
        }

        private IQueryable ExecuteSelectAutoSortAndPage(IQueryable query, DataSourceSelectArguments arguments)
        {
            string sortExpression = arguments.SortExpression;
            // AutoSort applies the sort expression from the bound control. It is added after any
            // declared OrderBy and takes no parameters.
            if (this.AutoSort && !string.IsNullOrEmpty(sortExpression))
            {
                query = query.OrderBy(DeclaredQueryType, sortExpression, (IDictionary<string, object>)null);
            }

            if (this.AutoPage)
            {
                if (arguments.RetrieveTotalRowCount)
                {
                    // The total is counted after filtering and sorting but before Skip/Take, so it
                    // covers all matching rows, not just the page.
                    arguments.TotalRowCount = query.Count();
                }

                // Paging is applied only when a positive page size is given. A MaximumRows of 0
                // returns every row.
                if (arguments.StartRowIndex >= 0 && arguments.MaximumRows > 0)
                {
                    query = query.SkipAndTake(arguments.StartRowIndex, arguments.MaximumRows);
                }
            }
            else if (arguments.RetrieveTotalRowCount && arguments.TotalRowCount == -1)
            {
                throw ThrowUtilEx.EntityDataSourceAutoPageIsDisabled(owner.ID);
            }

            return query;
        }

        private IEnumerable ExecuteNonLinqSelect(DataSourceSelectArguments arguments)
        {
            // Capabilities must be declared before RaiseUnsupportedCapabilitiesError. Otherwise a
            // bound control asking for sorting, paging or a total count would be rejected.
            if (CanSort)
            {
                arguments.AddSupportedCapabilities(DataSourceCapabilities.Sort);
            }
            if (CanPage)
            {
                arguments.AddSupportedCapabilities(DataSourceCapabilities.Page);
            }
            if (CanRetrieveTotalRowCount)
            {
                arguments.AddSupportedCapabilities(DataSourceCapabilities.RetrieveTotalRowCount);
            }
            arguments.RaiseUnsupportedCapabilitiesError(this);

            EntityQuery query = DeclaredQueryType;
            IOrderedDictionary queryParameterValues = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);

            IDictionary<string, object> whereDictionary = GetParameterValues(WhereParameters);
            IDictionary<string, object> selectNewDictionary = GetParameterValues(SelectNewParameters);

            EntityDataSourceSelectEventArgs selectEventArgs = new EntityDataSourceSelectEventArgs(arguments, whereDictionary, null, null, null, selectNewDictionary);
            OnSelecting(selectEventArgs);

            if (selectEventArgs.Cancel)
            {
                return null;
            }

            DataContext dataContext = DataContext;

            string totalItemCountParameter = null;
            string sortParameter = null;
            // A request counts as paged if it either skips rows or limits them.
            bool isPage = arguments.StartRowIndex > 0 || arguments.MaximumRows > 0;

            if (query.IsParameterizable)
            {
                foreach (EntityParameter parameter in query.Parameters)
                {
                    string parameterName = parameter.Name;

                    // Parameters can only be named
                    if ((parameter.Mask & EntityParameterMask.In) != 0 && whereDictionary.ContainsKey(parameterName))
                    {
                        queryParameterValues[parameterName] = whereDictionary[parameterName];
                    }
                    else if (parameter.Mask == EntityParameterMask.PageSize)
                    {
                        queryParameterValues[parameterName] = arguments.MaximumRows;
                    }
                    else if (parameter.Mask == EntityParameterMask.StartItemIndex)
                    {
                        queryParameterValues[parameterName] = arguments.StartRowIndex;
                    }
                    else if (parameter.Mask == EntityParameterMask.PageIndex || parameter.Mask == EntityParameterMask.PageIndexOneBased)
                    {
                        // The zero-based page index comes from integer division, so StartRowIndex
                        // 25 with MaximumRows 10 gives page 2, or 3 for the one-based mask. With
                        // MaximumRows of 0 the index falls back to 0 to avoid dividing by zero.
                        int pageIndex = arguments.MaximumRows > 0 ? (arguments.StartRowIndex / arguments.MaximumRows) : 0;
                        if (parameter.Mask == EntityParameterMask.PageIndexOneBased)
                        {
                            pageIndex++;
                        }
                        queryParameterValues[parameterName] = pageIndex;
                    }
                    else if (parameter.Mask == EntityParameterMask.Sort)
                    {
                        queryParameterValues[parameterName] = arguments.SortExpression;
                        sortParameter = parameterName;
                    }
                    else if (parameter.Mask == EntityParameterMask.Filter)
                    {
                        queryParameterValues[parameterName] = Filter;
                    }
                    else
                    {
                        // A parameter with no matching source gets the default value of its CLR
                        // type. This keeps the positional array the same length as the declared
                        // parameter list.
                        queryParameterValues[parameterName] = TypeUtil.GetDefaultValue(parameter.ClrType);
                    }

                    // This check is separate from the chain above, so a TotalItemCount parameter
                    // is still given a default value going in. It is then remembered so the count
                    // can be read back after execution.
                    if (parameter.Mask == EntityParameterMask.TotalItemCount)
                    {
                        totalItemCountParameter = parameterName;
                    }
                }
            }

            IList queryResult = null;
            IEntityQueryView queryView = null;
            try
            {
                object[] parameters = new object[queryParameterValues.Count];
                queryParameterValues.Values.CopyTo(parameters, 0);

                queryView = dataContext.ExecuteQuery(QueryName, parameters);
                // The sort expression goes to the view only when no Sort parameter consumed it.
                // Otherwise the sort would be applied twice.
                if (sortParameter == null && !string.IsNullOrEmpty(arguments.SortExpression))
                {
                    // If sort parameter exists then it will be set during parameter assignment
                    queryView.SortExpression = arguments.SortExpression;
                }

                // Client-side paging wraps the view only when the query cannot page itself.
                // Applying it on top of server paging would skip rows a second time.
                if (isPage && !IsServerPagingEnabled)
                {
                    IPagedEntityQueryView pagedQuery = queryView.AsPaged();
                    pagedQuery.PageSize = arguments.MaximumRows;
                    pagedQuery.PageIndex = arguments.MaximumRows > 0 ? (arguments.StartRowIndex / arguments.MaximumRows) : 0;
                    queryView = pagedQuery;
                }

                if (!string.IsNullOrEmpty(SelectNew))
                {
                    // A projection over a query view runs in memory over the rows already fetched,
                    // and the result is materialised into a list.
                    queryResult = EntityDataSourceUtility.ToList(ExecuteSelectNewExpressions(((IEnumerable)queryView).AsQueryable(), selectNewDictionary));
                }
                else
                {
                    queryResult = queryView;
                }
            }
            catch (Exception ex)
            {
                // Clearing the view stops the finally block from raising a second Selected event
                // after a failure.
                queryView = null;
                EntityDataSourceStatusEventArgs statusEventArgs = new EntityDataSourceStatusEventArgs(ex);
                OnSelected(statusEventArgs);

                if (!statusEventArgs.ExceptionHandled)
                {
                    throw;
                }
            }
            finally
            {
                if (queryView != null)
                {
                    int totalRowCount = -1;
                    if (arguments.RetrieveTotalRowCount)
                    {
                        // A query that reports its own total through a TotalItemCount parameter
                        // takes precedence. The value is read back from the executed view, and if
                        // it cannot be converted to int the count stays -1.
                        if (totalItemCountParameter != null)
                        {
                            object parameterValue;
                            queryView.Parameters.TryGetValue(totalItemCountParameter, out parameterValue);
                            if (TypeUtil.TryConvertValue(parameterValue, typeof(int), out parameterValue))
                            {
                                totalRowCount = (int)parameterValue;
                            }
                        }
                        else if (queryView is IPagedEntityQueryView)
                        {
                            totalRowCount = ((IPagedEntityQueryView)queryView).TotalItemCount;
                        }
                        else
                        {
                            // The running total is the rows skipped before this page plus the rows
                            // returned, so starting at row 40 with 10 rows gives 50. It
                            // undercounts whenever more rows follow the page. The checked block
                            // throws OverflowException instead of wrapping to a negative count.
                            checked
                            {
                                totalRowCount = arguments.StartRowIndex + queryView.Count;
                            }
                        }
                    }
                    // The total is written back to the arguments, so the bound control's pager
                    // sees it. A value of -1 means unknown.
                    arguments.TotalRowCount = totalRowCount;

                    EntityDataSourceStatusEventArgs statusEventArgs = new EntityDataSourceStatusEventArgs(queryView, totalRowCount);
                    OnSelected(statusEventArgs);
                }
            }

            return CreateSelectResult(queryResult, query);
        }

        private object BuildInsertDataObject(IEntityTable table, IDictionary values)
        {
            // Now grab the insert parameters
            IDictionary completeValues = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);

            // NOTE: The ordering here is important, since it determines
            // the precedence!
            EntityDataSourceUtility.MergeDictionaries(
                QueryName,
                InsertParameters,
                InsertParameters.GetValues(httpContext, owner),
                completeValues
            );

            EntityDataSourceUtility.MergeDictionaries(
                QueryName,
                InsertParameters,
                values,
                completeValues
            );

            // In web, use page items to build item
            var page = owner.Page;
            return EntityDataSourceUtility.BuildNewDataObject(
                table.QueryType, completeValues, page == null ? null : page.Items
            );
        }

        private void BuildUpdateDataObjects(IEntityTable table, IDictionary keys, IDictionary values, IDictionary oldValues, out object newDataObject, out object originalDataObject)
        {
            IDictionary originalValues = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
            IDictionary newValues = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);

            IDictionary viewStateOriginalValuesDictionary = EntityDataSourceUtility.GetOriginalValues(viewStateOriginalValues, keys);
            ParameterCollection updateParameters = this.UpdateParameters;

            // Original values in order of precedence
            EntityDataSourceUtility.MergeDictionaries(
                QueryName,
                updateParameters,
                oldValues,
                originalValues,
                newValues
            );
            EntityDataSourceUtility.MergeDictionaries(
                QueryName,
                updateParameters,
                keys,
                originalValues,
                newValues
            );

            if (viewStateOriginalValuesDictionary != null)
            {
                EntityDataSourceUtility.MergeDictionaries(
                    QueryName,
                    updateParameters,
                    viewStateOriginalValuesDictionary,
                    originalValues,
                    newValues
                );
            }

            // New values in order of precedence
            EntityDataSourceUtility.MergeDictionaries(
                QueryName,
                updateParameters,
                values,
                newValues
            );

            // NOTE: The web implementation does not use page items, prior to update
            newDataObject = EntityDataSourceUtility.BuildDataObject(
                this.DeclaredQueryType, newValues
            );
            originalDataObject = EntityDataSourceUtility.BuildDataObject(
                this.DeclaredQueryType, originalValues
            );
        }

        private object BuildDeleteDataObject(IEntityTable table, IDictionary keys, IDictionary oldValues)
        {
            var deleteValues = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);

            IDictionary viewStateOriginalValuesDictionary = EntityDataSourceUtility.GetOriginalValues(viewStateOriginalValues, keys);
            ParameterCollection deleteParameters = this.DeleteParameters;

            // Ordering is important, since this determines usage
            EntityDataSourceUtility.MergeDictionaries(
                QueryName,
                deleteParameters,
                keys,
                deleteValues
            );
            EntityDataSourceUtility.MergeDictionaries(
                QueryName,
                deleteParameters,
                oldValues,
                deleteValues
            );

            if (viewStateOriginalValuesDictionary != null)
            {
                EntityDataSourceUtility.MergeDictionaries(
                    QueryName,
                    deleteParameters,
                    viewStateOriginalValuesDictionary,
                    deleteValues
                );
            }

            // NOTE: The web implementation does not use page items, prior to delete
            return EntityDataSourceUtility.BuildDataObject(
                table.QueryType, deleteValues
            );
        }

        private void InsertDataObject(IEntityTable entityTable, object newDataObject)
        {
            entityTable.InsertOnSubmit(newDataObject);
            SubmitChanges();
        }

        private void UpdateDataObject(IEntityTable entityTable, object oldDataObject, object newDataObject)
        {
            // The original object is attached before the new values are copied onto it. Change
            // tracking then compares against the original values.
            entityTable.Attach(oldDataObject);

            // In web, use page items to build item
            var page = owner.Page;
            var propertyValidationExceptions = EntityDataSourceUtility.SetDataObjectProperties(
                entityTable.QueryType.ElementType, oldDataObject, newDataObject, page == null ? null : page.Items
            );

            // Property assignment failures are collected and thrown together as one validation
            // exception. No update is queued when any property fails.
            if (propertyValidationExceptions != null)
            {
                throw EntityDataSourceUtility.GetDataSourceValidationException(
                    QueryName, propertyValidationExceptions
                );
            }

            entityTable.UpdateOnSubmit(oldDataObject);
            SubmitChanges();
        }

        private void DeleteDataObject(IEntityTable entityTable, object oldDataObject)
        {
            entityTable.DeleteOnSubmit(oldDataObject);
            SubmitChanges();
        }
        #endregion

        #region Event handlers

        private void OnDataContextCreating(EntityDataSourceContextEventArgs e)
        {
            EventHandler<EntityDataSourceContextEventArgs> handler = (EventHandler<EntityDataSourceContextEventArgs>)Events[EventDataContextCreating];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDataContextCreated(EntityDataSourceStatusEventArgs e)
        {
            EventHandler<EntityDataSourceStatusEventArgs> handler = (EventHandler<EntityDataSourceStatusEventArgs>)Events[EventDataContextCreated];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDataContextDisposing(EntityDataSourceDisposeEventArgs e)
        {
            EventHandler<EntityDataSourceDisposeEventArgs> handler = (EventHandler<EntityDataSourceDisposeEventArgs>)Events[EventDataContextDisposing];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnSelecting(EntityDataSourceSelectEventArgs e)
        {
            EventHandler<EntityDataSourceSelectEventArgs> handler = (EventHandler<EntityDataSourceSelectEventArgs>)Events[EventSelecting];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnSelected(EntityDataSourceStatusEventArgs e)
        {
            EventHandler<EntityDataSourceStatusEventArgs> handler = (EventHandler<EntityDataSourceStatusEventArgs>)Events[EventSelected];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnInserting(EntityDataSourceInsertEventArgs e)
        {
            EventHandler<EntityDataSourceInsertEventArgs> handler = (EventHandler<EntityDataSourceInsertEventArgs>)Events[EventInserting];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnInserted(EntityDataSourceStatusEventArgs e)
        {
            EventHandler<EntityDataSourceStatusEventArgs> handler = (EventHandler<EntityDataSourceStatusEventArgs>)Events[EventInserted];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnUpdating(EntityDataSourceUpdateEventArgs e)
        {
            EventHandler<EntityDataSourceUpdateEventArgs> handler = (EventHandler<EntityDataSourceUpdateEventArgs>)Events[EventUpdating];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnUpdated(EntityDataSourceStatusEventArgs e)
        {
            EventHandler<EntityDataSourceStatusEventArgs> handler = (EventHandler<EntityDataSourceStatusEventArgs>)Events[EventUpdated];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDeleting(EntityDataSourceDeleteEventArgs e)
        {
            EventHandler<EntityDataSourceDeleteEventArgs> handler = (EventHandler<EntityDataSourceDeleteEventArgs>)Events[EventDeleting];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDeleted(EntityDataSourceStatusEventArgs e)
        {
            EventHandler<EntityDataSourceStatusEventArgs> handler = (EventHandler<EntityDataSourceStatusEventArgs>)Events[EventDeleted];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Slot positions must match SaveViewState: slots 0–4 hold the parameter collections and
        /// slot 5 holds the original values. A null slot leaves that collection untouched, which
        /// avoids creating it for nothing.
        /// </summary>
        private void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] state = (object[])savedState;
                if (state[0] != null)
                {
                    ((IStateManager)WhereParameters).LoadViewState(state[0]);
                }
                if (state[1] != null)
                {
                    ((IStateManager)OrderByParameters).LoadViewState(state[1]);
                }
                if (state[2] != null)
                {
                    ((IStateManager)GroupByParameters).LoadViewState(state[2]);
                }
                if (state[3] != null)
                {
                    ((IStateManager)OrderGroupsByParameters).LoadViewState(state[3]);
                }
                if (state[4] != null)
                {
                    ((IStateManager)SelectNewParameters).LoadViewState(state[4]);
                }
                if (state[5] != null)
                {
                    // The stored originals are copied into a table whose keys are compared without
                    // regard to case.
                    viewStateOriginalValues = new Hashtable((Hashtable)state[5], StringComparer.OrdinalIgnoreCase);
                }
            }
        }

        private object SaveViewState()
        {
            // Collections that are empty or were never created save as null. This keeps view state
            // small and is matched by the null checks on load.
            object[] state = new object[6];
            state[0] = this.SaveParametersViewState(whereParameters);
            state[1] = this.SaveParametersViewState(orderByParameters);
            state[2] = this.SaveParametersViewState(groupByParameters);
            state[3] = this.SaveParametersViewState(orderGroupsByParameters);
            state[4] = this.SaveParametersViewState(selectNewParameters);
            if (viewStateOriginalValues != null && viewStateOriginalValues.Count > 0)
            {
                state[5] = viewStateOriginalValues;
            }

            return state;
        }

        private object SaveParametersViewState(ParameterCollection parameters)
        {
            if (parameters != null && parameters.Count > 0)
            {
                return ((IStateManager)parameters).SaveViewState();
            }

            return null;
        }

        private void TrackViewState()
        {
            // The flag is set first, so collections created later by their property getters start
            // tracking immediately.
            isTrackingViewState = true;

            this.TrackParametersViewState(whereParameters);
            this.TrackParametersViewState(orderByParameters);
            this.TrackParametersViewState(groupByParameters);
            this.TrackParametersViewState(orderGroupsByParameters);
            this.TrackParametersViewState(selectNewParameters);
        }

        private void TrackParametersViewState(ParameterCollection parameters)
        {
            if (parameters != null && parameters.Count > 0)
            {
                ((IStateManager)parameters).TrackViewState();
            }
        }
        #endregion

        #region Helpers

        private IEntityTable GetTable()
        {
            var entityTable = DataContext.GetTable(QueryName);
            if (entityTable == null)
            {
                throw ThrowUtilEx.EntityDataSourceCouldNotFindQuery(QueryName, owner.ID);
            }
            return entityTable;
        }

        private IEntityQuery GetQuery()
        {
            var entityQuery = DataContext.GetQuery(QueryName);
            if (entityQuery == null)
            {
                throw ThrowUtilEx.EntityDataSourceCouldNotFindQuery(QueryName, owner.ID);
            }
            return entityQuery;
        }

        private void SubmitChanges()
        {
            // A context from a DataManagerControl must save through that manager. The manager has
            // to be found again at save time, and an error is thrown if it is gone.
            if (isContextCreatedUsingDataManager)
            {
                // If the DataContext is one being managed, use the manager for updating changes
                DataManagerControl parent = DataManagerControl.GetCurrent(owner);
                if (parent == null)
                {
                    throw ThrowUtilEx.WebDataManagerControlDataContextManagerRequired();
                }
                parent.UpdateInternal(owner, DataContext);
            }
            else
            {
                DataContext.SubmitChanges();
            }
        }

        /// <summary>
        /// Raises the <see cref="SelleZo.Sequence.Web.UI.EntityDataSourceView.DataSourceViewChanged"/> event.
        /// </summary>
        private void OnDataSourceViewChanged()
        {
            OnDataSourceViewChanged(EventArgs.Empty);
        }

        private void OnQueryChanged()
        {
            // The cached query and element type both depend on the query name, so both are cleared
            // together.
            declaredQueryType = null;
            this.elementType = null;
        }

        private void OnParametersChanged(object sender, EventArgs e)
        {
            OnDataSourceViewChanged();
        }

        #endregion Helpers

        #region Validation

        private void ValidateEditSupported()
        {
            // Grouped or projected rows do not map back to single entities, so editing them is
            // refused.
            if (!string.IsNullOrEmpty(this.GroupBy))
            {
                throw ThrowUtilEx.EntityDataSourceGroupByNotSupportedOnEdit(owner.ID);
            }

            if (!string.IsNullOrEmpty(this.SelectNew))
            {
                throw ThrowUtilEx.EntityDataSourceSelectNotSupportedOnEdit(owner.ID);
            }
        }

        private void ValidateInsertSupported(IDictionary values)
        {
            if (!this.CanInsert)
            {
                throw ThrowUtilEx.EntityDataSourceInsertNotSupportedWhenEnableInsertIsFalse(owner.ID);
            }

            ValidateEditSupported();
        }

        private void ValidateUpdateSupported(IDictionary keys, IDictionary values, IDictionary oldValues)
        {
            if (!this.CanUpdate)
            {
                throw ThrowUtilEx.EntityDataSourceUpdateNotSupportedWhenEnableUpdateIsFalse(owner.ID);
            }

            ValidateEditSupported();
        }

        private void ValidateDeleteSupported(IDictionary keys, IDictionary oldValues)
        {
            if (!this.CanDelete)
            {
                throw ThrowUtilEx.EntityDataSourceDeleteNotSupportedWhenEnableDeleteIsFalse(owner.ID);
            }

            ValidateEditSupported();
        }

        private void ValidateParameterName(string name)
        {
        }

        private void ValidateOrderByParameter(string name, string value)
        {
            // An order-by term must be a dotted property path, optionally followed by a single
            // direction word. For example, "Customer.Name desc" passes, while "Name; x" or "Name
            // desc extra" fails.
            string[] parts = value.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            bool isValid = parts.Length >= 1 && parts.Length <= 2 && IsPropertyPath(parts[0]);
            if (isValid && parts.Length == 2)
            {
                string direction = parts[1];
                isValid = string.Equals(direction, "asc", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(direction, "ascending", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(direction, "desc", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(direction, "descending", StringComparison.OrdinalIgnoreCase);
            }

            if (!isValid)
            {
                throw new InvalidOperationException(string.Format(
                    "The order-by value of parameter '{0}' on data source '{1}' is not a valid property name.", name, owner.ID));
            }
        }

        private static bool IsPropertyPath(string value)
        {
            foreach (string segment in value.Split('.'))
            {
                // Each path segment must start with a letter or underscore and contain only
                // letters, digits or underscores. An empty segment, such as one produced by
                // "a..b", fails.
                if (segment.Length == 0 || !(char.IsLetter(segment[0]) || segment[0] == '_'))
                {
                    return false;
                }

                foreach (char c in segment)
                {
                    if (!char.IsLetterOrDigit(c) && c != '_')
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void RaiseUnsupportedCapabilitiesError(EntityDataSourceSelectEventArgs e, bool isTableQuery)
        {
            if (isTableQuery && !string.IsNullOrEmpty(this.GroupBy))
            {
                throw ThrowUtilEx.EntityDataSourceGroupByNotSupported(owner.ID);
            }
        }

        private IEnumerable CreateSelectResult(IEnumerable queryResult, EntityQuery queryType)
        {
            // A projected result is returned as-is, because it has no declared entity type to
            // wrap.
            if (!string.IsNullOrEmpty(SelectNew))
            {
                // This is dynamic, so just pass the response back
                return queryResult;
            }

            EntityDataSourceSelectResult result = null;

            if (queryResult != null)
            {
                // Collections are wrapped in a result type that exposes their count. Other
                // sequences get the plain wrapper. A null result stays null.
                if (queryResult is ICollection)
                {
                    result = new EntityDataSourceCollectionSelectResult((ICollection)queryResult, queryType);
                }
                else
                {
                    result = new EntityDataSourceSelectResult(queryResult, queryType);
                }
            }

            return result;
        }

        private bool HasCompatibleParameter(EntityParameterMask mode)
        {
            var query = DeclaredQueryType;

            // Only works for parameterized queries
            if (query.IsParameterizable)
            {
                foreach (var parameter in query.Parameters)
                {
                    if (parameter.Mask == mode)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private IDictionary<string, object> EscapeParameterKeys(IDictionary<string, object> parameters)
        {
            // Keys are prefixed with "@" to match the parameter references in expressions, for
            // example Id becomes @Id. A null or empty key is rejected. Two keys differing only by
            // case collide and make Add throw.
            var outputParameters = new Dictionary<string, object>(parameters.Count, StringComparer.OrdinalIgnoreCase);

            foreach (var entry in parameters)
            {
                string parameter = entry.Key;
                if (string.IsNullOrEmpty(parameter))
                {
                    throw ThrowUtilEx.EntityDataSourceParametersMustBeNamed(owner.ID);
                }

                ValidateParameterName(parameter);
                outputParameters.Add("@" + parameter, entry.Value);
            }

            return outputParameters;
        }

        private IOrderedDictionary GetOrderedParameterValues(ParameterCollection parameters)
        {
            // An ordered dictionary keeps parameters in their declared order, which sets the order
            // of the generated order-by terms.
            var parameterValues = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
            foreach (DictionaryEntry entry in parameters.GetValues(httpContext, owner))
            {
                parameterValues[entry.Key] = entry.Value;
            }

            return parameterValues;
        }

        private IDictionary<string, object> GetParameterValues(ParameterCollection parameters)
        {
            return EntityDataSourceUtility.GetParameterValues(
                parameters.GetValues(httpContext, owner)
            );
        }

        #endregion Validation

        #region IStateManager

        bool IStateManager.IsTrackingViewState
        {
            get
            {
                return this.isTrackingViewState;
            }
        }

        void IStateManager.LoadViewState(object savedState)
        {
            LoadViewState(savedState);
        }

        object IStateManager.SaveViewState()
        {
            return SaveViewState();
        }

        void IStateManager.TrackViewState()
        {
            TrackViewState();
        }
        #endregion
    }
}

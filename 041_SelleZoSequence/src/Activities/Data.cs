/*
 * Connects workflow activities to entity data models and the data access built on them.
 * ActivityEntityDataModel works out its model namespace from the activity, workflow and space that
 * own it, and can be built from two embedded resources. EntityBoundActivityDataContextManager
 * builds data contexts that get runtime expressions and system field values from one
 * ActivityInstance. EntityBoundActivityHelper converts dictionaries keyed by column name into
 * entity property names, then runs select, exists, insert, update and delete through a lazily
 * created DataContext. The persistence provider yields a manager per non-reference table query,
 * and each manager adds the fields that other activities' models define for the same table.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Linq.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Entity data model owned by an activity; its namespace is computed from the parent chain
    /// rather than stored.
    /// </summary>
    [Serializable]
    public class ActivityEntityDataModel : EntityDataModel
    {
        public ActivityEntityDataModel()
        {

        }

        /// <summary>
        /// The empty setter discards any assigned value, so reads always reflect the current
        /// activity, workflow and space names.
        /// </summary>
        [IgnoreValidation]
        public override string EntityModelNamespace
        {
            get { return GenerateEntityModelNamespace(); }
            set { }
        }

        /// <summary>
        /// Follows Parent to the Activity, then to its Workflow and that workflow's Space, and
        /// returns null if any link is missing. Example: space "Sales", workflow "Order" and
        /// activity "Approve" give "wf:Sales/Order/Approve", with each part passed through
        /// EntityNamespace.EscapeContainerString first.
        /// </summary>
        private string GenerateEntityModelNamespace()
        {
            var actvity = Parent as Activity;
            if (actvity != null)
            {
                var w = actvity.Workflow;
                if (w != null)
                {
                    var s = w.Space;
                    if (s != null)
                    {
                        return string.Concat("wf:",
                            EntityNamespace.EscapeContainerString(s.Name), "/",
                            EntityNamespace.EscapeContainerString(w.Name), "/",
                            EntityNamespace.EscapeContainerString(actvity.Name));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a new instance of an <see cref="ActivityEntityDataModel"/> based on an embedded resource included into an assembly.
        /// </summary>
        /// <param name="manifestAssembly">The <see cref="Assembly"/> that includes the embedded resource.</param>
        /// <param name="sqdmlFullName">The resource name of the Data Model definition.</param>
        /// <param name="sqemlFullName">The resource name of the Entity Model fragment.</param>
        /// <param name="formatParams">The values formatted into the Data Model definition.</param>
        public static ActivityEntityDataModel CreateFromManifestResourceSchema(Assembly manifestAssembly, string sqdmlFullName, string sqemlFullName, params object[] formatParams)
        {

            // Both resource names and the assembly are checked before any stream is opened, so a
            // bad argument fails before any reading starts.
            Guard.ArgumentNotNullOrEmpty("sqdmlFullName", sqdmlFullName);
            Guard.ArgumentNotNullOrEmpty("sqemlFullName", sqemlFullName);
            Guard.ArgumentNotNull("manifestAssembly", manifestAssembly);

            ActivityEntityDataModel dm = null;

            // The data model resource is read whole as text and run through string.Format with
            // formatParams before it is parsed. Placeholders such as {0} are filled in order, and
            // any literal brace in the resource must be doubled or Format throws.
            using (var manifestStream = manifestAssembly.GetManifestResourceStream(sqdmlFullName))
            {
                using (var reader = new StreamReader(manifestStream))
                {
                    // DTDs are prohibited and no resolver is set, so the XML is parsed without
                    // external entities; CloseInput makes the XmlReader close the StringReader it
                    // wraps.
                    var settings = new XmlReaderSettings();
                    settings.IgnoreWhitespace = true;
                    settings.CloseInput = true;
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;

                    using (var sr = new StringReader(string.Format(reader.ReadToEnd(), formatParams)))
                    {
                        using (var r = XmlReader.Create(sr, settings))
                        {
                            // The cast throws InvalidCastException if the serializer returns any
                            // type other than ActivityEntityDataModel.
                            dm = (ActivityEntityDataModel)(new XmlWorkflowElementSerializer()).Deserialize(r);
                        }
                    }
                }
            }

            // The second resource is stored verbatim, without formatting, as the entity model
            // fragment of the model just deserialized.
            using (var manifestStream = manifestAssembly.GetManifestResourceStream(sqemlFullName))
            {
                using (var reader = new StreamReader(manifestStream))
                {
                    dm.EntityModelFragment = reader.ReadToEnd();
                }
            }

            return dm;
        }
    }
}

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Data context manager bound to one ActivityInstance, which its service factories use to
    /// answer expression and system-field requests.
    /// </summary>
    public class EntityBoundActivityDataContextManager : DataContextManager
    {
        private ActivityInstance activityInstance;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBoundActivityDataContextManager"/> class.
        /// </summary>
        public EntityBoundActivityDataContextManager(ActivityInstance activityInstance)
            : base(GetDataModel(activityInstance), GetServiceProvider(activityInstance))
        {
            // The base constructor has already received the activity's data model and the workflow
            // engine as service provider; the instance is stored afterwards for the factory
            // methods, which run later.
            this.activityInstance = activityInstance;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBoundActivityDataContextManager"/> class.
        /// </summary>
        public EntityBoundActivityDataContextManager(DataModel primaryModel, ActivityInstance activityInstance)
            : base(primaryModel, GetServiceProvider(activityInstance))
        {
            // Here the caller supplies the primary model, so the activity is not required to
            // implement IEntityBoundActivity.
            this.activityInstance = activityInstance;
        }

        /// <summary>
        /// Creates a data context with application data lookup.
        /// </summary>
        public static DataContext CreateDataContext(ActivityInstance activityInstance)
        {
            // A new manager is created for each call, and only its data context is returned to the
            // caller.
            var manager = new EntityBoundActivityDataContextManager(activityInstance);
            return manager.GetDataContext();
        }

        /// <summary>
        /// Creates a data context with application and optional data lookup.
        /// </summary>
        public static DataContext CreateDataContext(DataModel primaryModel, ActivityInstance activityInstance)
        {
            var manager = new EntityBoundActivityDataContextManager(primaryModel, activityInstance);
            return manager.GetDataContext();
        }

        /// <summary>
        /// Creates the common services.
        /// </summary>
        protected override DataContextCommonServices CreateCommonServices()
        {
            // Copies the base services and adds two factories passed as method groups, so the
            // overridable Create methods decide what each service instance is.
            var services = new DataContextCommonServices(base.CreateCommonServices());
            services.AddService<RuntimeExpression>(CreateRuntimeExpression);
            services.AddService<ISystemValueProvider>(CreateSystemValueProvider);

            return services;
        }

        /// <summary>
        /// Resolves three system columns, matched by data source name ignoring case, to identifiers
        /// of the current activity and workflow instance.
        /// </summary>
        private sealed class SystemValueProvider : ISystemValueProvider
        {
            private readonly ActivityInstance activityInstance;

            internal SystemValueProvider(ActivityInstance activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            /// <summary>
            /// This name list must stay in step with GetValue; a name accepted here but missing
            /// there would only ever yield a default value.
            /// </summary>
            public bool IsSupported(EntityProperty member)
            {
                string name = member.DataSourceName;

                if (string.Equals(name, "fldIActId", StringComparison.OrdinalIgnoreCase))
                    return true;

                if (string.Equals(name, "fldIWfId", StringComparison.OrdinalIgnoreCase))
                    return true;

                if (string.Equals(name, "fldMasterIWfId", StringComparison.OrdinalIgnoreCase))
                    return true;

                return false;
            }

            public object GetValue(EntityProperty member)
            {
                string name = member.DataSourceName;

                if (string.Equals(name, "fldIActId", StringComparison.OrdinalIgnoreCase))
                    return activityInstance.Id;

                if (string.Equals(name, "fldIWfId", StringComparison.OrdinalIgnoreCase))
                    return activityInstance.WorkflowInstance.Id;

                if (string.Equals(name, "fldMasterIWfId", StringComparison.OrdinalIgnoreCase))
                    return activityInstance.WorkflowInstance.MasterWorkflowInstanceId;

                // Unsupported members get the default of their CLR type, for example 0 for an int
                // column and null for a reference type.
                return TypeUtil.GetDefaultValue(member.ClrType);
            }
        }

        /// <summary>
        /// Creates the runtime expression.
        /// </summary>
        protected virtual RuntimeExpression CreateRuntimeExpression()
        {
            // Virtual, so a derived manager can replace the expression service without
            // re-registering it in CreateCommonServices.
            return RuntimeExpression.Create(activityInstance);
        }

        /// <summary>
        /// Creates the system value provider.
        /// </summary>
        protected virtual ISystemValueProvider CreateSystemValueProvider()
        {
            return new SystemValueProvider(activityInstance);
        }

        /// <summary>
        /// Runs before the base constructor and throws if the instance is null or its activity does
        /// not implement IEntityBoundActivity.
        /// </summary>
        private static DataModel GetDataModel(ActivityInstance activityInstance)
        {
            Guard.ArgumentNotNull("activityInstance", activityInstance);
            Guard.ArgumentIsOfType("activityInstance.Activity", typeof(IEntityBoundActivity), activityInstance.Activity);

            return ((IEntityBoundActivity)activityInstance.Activity).DataModel;
        }

        /// <summary>
        /// The workflow instance's engine serves as the service provider handed to the base
        /// manager.
        /// </summary>
        private static IServiceProvider GetServiceProvider(ActivityInstance activityInstance)
        {
            Guard.ArgumentNotNull("activityInstance", activityInstance);
            return activityInstance.WorkflowInstance.Engine;
        }
    }
}

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Represents a object of type <see cref="DataBoundActivityHelper"/> that perform operations on Entity data source.
    /// </summary>
    public class EntityBoundActivityHelper : DataBoundActivityHelper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBoundActivityHelper"/> class.
        /// </summary>
        /// <param name="activity">The parent <see cref="Activity"/>.</param>
        public EntityBoundActivityHelper(DataBoundActivity activity) : base(activity)
        {

        }

        /// <summary>
        /// Gets the data sources based on Entity data model.
        /// </summary>
        /// <returns>An enumerator that allows the list of data source.</returns>
        protected internal override System.Collections.IEnumerable DataSources
        {
            // Yields the non-reference queries of every container in the default entity model. The
            // sequence is empty when the data model is not an EntityDataModel or has no default
            // entity model.
            get
            {
                EntityDataModel dm = Activity.DataModel as EntityDataModel;
                if (dm != null)
                {
                    var entModel = dm.GetDefaultEntityModel();
                    if (entModel == null)
                        yield break;
                    foreach (var container in entModel.Containers)
                    {
                        foreach (var query in container.Queries)
                        {
                            if (!query.IsReference)
                                yield return query;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cached context shared by all the Execute methods of this helper.
        /// </summary>
        private DataContext dataContext;

        private DataContext DataContext
        {
            get
            {
                // Created only when the data model is an EntityDataModel; otherwise it stays null
                // and the check is repeated on each access.
                if (dataContext == null && Activity.DataModel is EntityDataModel)
                    dataContext = DataContextManager.CreateDataContext(Activity.DataModel, ((WorkflowElement)Activity).Context.Provider);

                return dataContext;
            }
        }

        /// <summary>
        /// ds is expected to be one of the EntityQuery objects from DataSources. Key names are
        /// column names and are converted to property names before filtering.
        /// </summary>
        protected internal override object ExecuteSelect(object ds, IDictionary<string, object> key)
        {
            EntityQuery queryType = GetQueryType(ds);
            var dataContext = DataContext;

            return dataContext.GetQuery((string)queryType.Name).Where(ConvertDataSourceNameToEntityProperty(queryType, key));
        }

        protected internal override bool ExecuteHasRows(object ds, IDictionary<string, object> key)
        {
            EntityQuery queryType = GetQueryType(ds);
            var dataContext = DataContext;
            // Reports whether any row matches the converted key, instead of returning the rows.
            return dataContext.GetQuery((string)queryType.Name).Any(ConvertDataSourceNameToEntityProperty(queryType, key));
        }

        protected internal override object ExecuteInsert(object ds, IDictionary<string, object> values)
        {
            EntityQuery queryType = GetQueryType(ds);
            var dataContext = DataContext;

            // Values keyed by column name become property names before the insert; the query's
            // Insert result is returned as is.
            return dataContext.GetQuery((string)queryType.Name).Insert(ConvertDataSourceNameToEntityProperty(queryType, values));
        }

        protected internal override int ExecuteUpdate(object ds, IDictionary<string, object> key, IDictionary<string, object> values)
        {
            EntityQuery queryType = GetQueryType(ds);
            var dataContext = DataContext;

            // The key selects the rows and the values supply the new data; each dictionary is
            // converted on its own, so either may name any persistent column.
            return dataContext.GetQuery((string)queryType.Name)
                .Update(ConvertDataSourceNameToEntityProperty(queryType, key), ConvertDataSourceNameToEntityProperty(queryType, values));
        }

        protected internal override int ExecuteDelete(object ds, IDictionary<string, object> key)
        {
            EntityQuery queryType = GetQueryType(ds);
            var dataContext = DataContext;
            // A data source that is not an EntityQuery is handed to the base helper instead of the
            // entity context.
            if (queryType != null)
            {
                return dataContext.GetQuery((string)queryType.Name).Delete(ConvertDataSourceNameToEntityProperty(queryType, key));
            }
            return base.ExecuteDelete(ds, key);
        }

        protected internal override DbTableDataSourceDefinition GetUnderlinedDataSourceDefinition(object ds)
        {
            EntityQuery queryType = GetQueryType(ds);
            if (queryType != null)
            {
                // Returns null when the query's underlying source is not a database table
                // definition.
                return queryType.DataSource.UnderlinedDataSource as DbTableDataSourceDefinition;
            }
            return base.GetUnderlinedDataSourceDefinition(ds);
        }

        private static EntityQuery GetQueryType(object ds)
        {
            return ds as EntityQuery;
        }

        /// <summary>
        /// Checks that each key matches a persistent member's data source name, ignoring case, and
        /// throws otherwise. Each key is replaced by the matched member's property name; a null input
        /// returns null.
        /// </summary>
        private static Dictionary<string, object> ConvertDataSourceNameToEntityProperty(EntityQuery queryType, IDictionary<string, object> values)
        {
            Dictionary<string, object> ret = null;

            if (values != null)
            {
                // The result also ignores case, so two input keys that resolve to the same
                // property keep only the value of the later one.
                ret = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                var members = queryType.ElementType.PersistentMembers;

                foreach (var v in values)
                {
                    string name = v.Key;

                    EntityProperty member = null;
                    // A linear scan over the persistent members; the first member whose data
                    // source name matches wins.
                    foreach (var m in members)
                    {
                        if (string.Compare(m.DataSourceName, name, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            member = m;
                            break;
                        }
                    }

                    if (member == null)
                        throw ThrowUtilEx.EntityPropertyDataSourceNameDoesNotExist(queryType.Name.LocalName, name);

                    // Example: key "FLDCUSTNAME" matches a member with data source name
                    // "fldCustName" and name "CustomerName", so the value is stored under
                    // "CustomerName".
                    ret[(string)member.Name] = v.Value;
                }
            }

            return ret;
        }
    }
}

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Persistence manager for one query that also collects the fields that other entity-bound
    /// activities define for the same table.
    /// </summary>
    public class EntityBoundActivityPersistenceManager : EntityDataModelPersistenceManager
    {
        private DataBoundActivity activity;

        public EntityBoundActivityPersistenceManager(DataBoundActivity activity, EntityQuery query, DbTableDataSourceDefinition dataSource, IPersistenceManagerOptions options)
            : base(query, dataSource, options)
        {
            Guard.ArgumentNotNull("activity", activity);
            this.activity = activity;
        }

        protected DataBoundActivity Activity
        {
            get { return activity; }
        }

        protected IServiceProviderEx Engine
        {
            // The engine is the provider from the activity's workflow element context.
            get { return ((WorkflowElement)activity).Context.Provider; }
        }

        protected override IEnumerable<IDbDataField> GetPersistanceFields()
        {
            // Union drops fields that both sequences contain, so shared fields appear once.
            return base.GetPersistanceFields().Union(GetAllPersistenceFields());
        }

        private IEnumerable<IDbDataField> GetAllPersistenceFields()
        {
            // When the activity has no Workflow reference, the workflow is looked up through the
            // engine by activity id.
            Workflow wf = Activity.Workflow ?? WfUtil.GetWorkflowByActivityId(Engine, Activity.Id);
            var set = new System.Collections.Generic.HashSet<IDbDataField>();

            WorkflowSpace space = wf.Space;
            if (!space.IsReadOnly && space.Workflows.Count > 1)
            {
                // Re-fetches the current workflow space to ensure an updated
                // version of the workflow space which may have been modified
                // by other workflows
                space = space.Context.Provider.GetService<IWorkflowDefinitionService>()
                    .GetWorkflowSpace(space.Id) ?? space;
            }

            // Covers activities of this workflow and of every other workflow in the space, keeps
            // only IEntityBoundActivity ones, and skips this activity itself.
            foreach (IEntityBoundActivity act in 
                wf.Activities
                    .Union(space.Workflows
                        .Where(wf2 => wf2.Id != wf.Id)
                        .SelectMany(wf2 => wf2.Activities))
                    .OfType<IEntityBoundActivity>()
                    .Where(act => act.Id != Activity.Id))
            {
                EntityDataModel dm = act.DataModel;
                if (dm != null)
                {
                    EntityModel entityModel = dm.EntityModelFactory.GetModel(Engine.GetService<IEntityModelWorkspace>());
                    // Only table sources on the default connection whose table name equals this
                    // manager's table, ignoring case, are considered.
                    foreach (DbTableDataSourceDefinition ds in 
                        dm.DataSources.OfType<DbTableDataSourceDefinition>()
                            .Where(ds => ds.UseDefaultConnection
                                && ds.TableName.Equals(this.DataSource.TableName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // The matching query is found in the default container by data source
                        // local name; a source with no query contributes nothing.
                        EntityQuery query = entityModel.DefaultContainer.Queries.FirstOrDefault(
                            q => q.DataSource.Name.LocalName.Equals(ds.Name, StringComparison.InvariantCultureIgnoreCase));

                        if (query != null)
                        {
                            // A plain EntityDataModelPersistenceManager is used here, so
                            // collecting another activity's fields does not start a further
                            // cross-workflow search.
                            IPersistenceManager pm = new EntityDataModelPersistenceManager(query, ds, Options);
                            set.UnionWith(pm.GetPersistanceFields());
                        }
                    }
                }
            }

            // The HashSet removes duplicates when several activities define the same field.
            return set;
        }
    }
}

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Persistence provider for one data-bound activity; the constructors cast the activity's data
    /// model to EntityDataModel and throw if it is another type.
    /// </summary>
    public class EntityBoundActivityPersistenceManagerProvider : EntityDataModelPersistenceManagerProvider
    {
        protected DataBoundActivity Activity { get; }

        public EntityBoundActivityPersistenceManagerProvider(DataBoundActivity activity)
            : base((EntityDataModel)activity.DataModel, new EntityDataModelPersistenceManagerOptions())
        {
            // This overload uses default EntityDataModelPersistenceManagerOptions.
            Activity = activity;
        }

        public EntityBoundActivityPersistenceManagerProvider(DataBoundActivity activity, IPersistenceManagerOptions options)
            : base((EntityDataModel)activity.DataModel, options)
        {
            Activity = activity;
        }

        public override IEnumerable<IPersistenceManager> GetPersistenceManagers()
        {
            // The entity model is resolved through the workspace service of the activity's own
            // context provider.
            IEntityModelWorkspace workspace = ((WorkflowElement)Activity).Context.Provider.GetService<IEntityModelWorkspace>();
            var model = EntityDataModel.EntityModelFactory.GetModel(workspace);

            // Only non-reference queries whose underlying source is a LINQ definition of type
            // Table get a manager; other table types are skipped.
            foreach (var query in model.DefaultContainer.Queries.Where(q => !q.IsReference))
            {
                var ds = query.DataSource.UnderlinedDataSource as Linq.LinqDataSourceDefinition;
                if (ds != null && ds.TableType == Linq.LinqDataSourceDefinitionType.Table)
                {    
                    yield return CreatePersistenceManager(query, ds, Options);
                }
            }   
        }

        protected override IPersistenceManager CreatePersistenceManager(EntityQuery query, DbTableDataSourceDefinition ds, IPersistenceManagerOptions options)
        {
            // Returns the activity-aware manager, so each manager's fields include those of other
            // activities using the same table.
            return new EntityBoundActivityPersistenceManager(Activity, query, ds, options);
        }
    }
}

/*
 * Builds the solution's entity data model from two embedded resources, supplies persistence
 * managers for it, and deletes task rows tied to an activity instance. CreateDataModel fills the
 * placeholders of the data source template with the solution id and fresh GUIDs, deserializes the
 * resulting XML into an EntityDataModel, and attaches the raw entity model text as its fragment.
 * The other members do not use the model that CreateDataModel returns; they read whatever model
 * the solution currently holds in DataModel. DeleteActivityData walks each table query whose name
 * contains "Task" and deletes the rows keyed by the activity id, mapping column names to entity
 * property names first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Xml;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.HotOperations.Diagnostics;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Serialization;

namespace SelleZo.Sequence.HotOperations
{
    internal sealed class HotOperationSolutionHelper
    {
        /// <summary>
        /// Manifest resource name of the data source template; its text is a composite format
        /// string whose placeholders FormatDataModel fills.
        /// </summary>
        private const string dataSourceModel = "SelleZo.Sequence.HotOperations.Resources.HotOperationSolutionDataModel.tsqdml";
        /// <summary>
        /// Manifest resource name of the entity model; its text is stored as EntityModelFragment
        /// without any formatting.
        /// </summary>
        private const string entityModel = "SelleZo.Sequence.HotOperations.Resources.HotOperationSolutionDataModel.tsqeml";
        private readonly HotOperationSolution solution;

        internal HotOperationSolutionHelper(HotOperationSolution solution)
        {
            this.solution = solution;
        }

        internal DataModel CreateDataModel()
        {
            EntityDataModel dataModel = null;

            Assembly assembly = Assembly.GetExecutingAssembly();
            string xml = null;

            // GetManifestResourceStream returns null for a name that is not embedded, and the
            // StreamReader constructor then throws ArgumentNullException.
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(dataSourceModel)))
                xml = FormatDataModel(reader.ReadToEnd());

            StringReader stringReader = null;

            try
            {
                stringReader = new StringReader(xml);
                // Whitespace is ignored, DTD processing is prohibited and no resolver is set while
                // the formatted template is read.
                XmlReaderSettings settings = new XmlReaderSettings()
                {
                    IgnoreWhitespace = true,
                    CloseInput = true,
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };

                using (XmlReader reader = XmlReader.Create(stringReader, settings))
                {
                    // Clearing the local hands ownership of the StringReader to the XmlReader,
                    // which closes it on dispose because CloseInput is true; the finally block
                    // disposes it only if XmlReader.Create threw first.
                    stringReader = null;
                    // The cast throws InvalidCastException if the root element deserializes to any
                    // type other than EntityDataModel.
                    dataModel = (EntityDataModel)new XmlWorkflowElementSerializer().Deserialize(reader);
                }
            }
            finally
            {
                stringReader?.Dispose();
            }

            // The entity model text is attached as it is, so none of the fresh GUIDs or the
            // solution id are substituted into it.
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(entityModel)))
                dataModel.EntityModelFragment = reader.ReadToEnd();

            return dataModel;
        }

        /// <summary>
        /// Uses the solution's current DataModel, which the cast requires to be an EntityDataModel,
        /// and passes default provider options.
        /// </summary>
        internal IEnumerable<IPersistenceManager> GetPersistenceManagers()
        {
            EntityDataModelPersistenceManagerOptions options = new EntityDataModelPersistenceManagerOptions();
            HotOperationSolutionPersistenceManagerProvider provider =
                new HotOperationSolutionPersistenceManagerProvider((EntityDataModel)this.solution.DataModel, options);
            return provider.GetPersistenceManagers();
        }

        internal void DeleteActivityData(ActivityInstance activityInstance)
        {
            // A single data context serves every delete and is disposed once the loop ends.
            using (var ctx = DataContextManager.CreateDataContextManager(solution.DataModel, activityInstance.WorkflowInstance.Engine).GetDataContext())
            {
                // The key maps the column fldIActId to the activity id;
                // ConvertDataSourceNameToEntityProperty later turns that column into each table's
                // matching entity property name.
                DataKey key = new DataKey("fldIActId", activityInstance.Id);

                foreach (var source in this.GetTaskDataSources())
                {
                    // GetTaskDataSources yields only EntityQuery items, but it returns a
                    // non-generic IEnumerable, so each item is cast with as.
                    EntityQuery dataSource = source as EntityQuery;
                    if (dataSource != null)
                    {
                        // If a task table has no member whose data source name matches the key
                        // column, the conversion throws and the remaining tables are left
                        // untouched.
                        ctx.GetQuery((string)dataSource.Name)
                            .Delete(ConvertDataSourceNameToEntityProperty(dataSource, key.ToDictionary()));
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields each table-kind query in every container of the default entity model; it
        /// yields nothing when DataModel is not an EntityDataModel or when there is no default
        /// model.
        /// </summary>
        private IEnumerable GetDataSources()
        {
            if (this.solution.DataModel is EntityDataModel entityModel)
            {
                foreach (EntityContainer dataContext in entityModel.GetDefaultEntityModel()?.Containers ?? Enumerable.Empty<EntityContainer>())
                {
                    foreach (EntityQuery dataSource in dataContext.Queries)
                    {
                        if (dataSource.TypeKind == EntityQueryTypeKind.Table)
                        {
                            yield return dataSource;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the same walk as GetDataSources but keeps only tables whose local name contains
        /// "Task" in any casing; for example, both "tblTaskData" and "subtasks" match.
        /// </summary>
        private IEnumerable GetTaskDataSources()
        {
            if (this.solution.DataModel is EntityDataModel entityModel)
            {
                foreach (EntityContainer dataContext in entityModel.GetDefaultEntityModel()?.Containers ?? Enumerable.Empty<EntityContainer>())
                {
                    foreach (EntityQuery dataSource in dataContext.Queries)
                    {
                        if (dataSource.TypeKind == EntityQueryTypeKind.Table && dataSource.Name.LocalName.IndexOf("Task", StringComparison.OrdinalIgnoreCase) > -1)
                        {
                            yield return dataSource;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills slots {0} to {6}: {0} gets the solution id, and {1} and {3} both get the data
        /// context GUID, so the template repeats that one value. The remaining slots get distinct
        /// GUIDs, and each call creates new ones.
        /// </summary>
        private string FormatDataModel(string unformattedDataModel)
        {
            Guid dataSourceSpecificationGuid = Guid.NewGuid();
            Guid dataContextSpecificationGuid = Guid.NewGuid();
            Guid databaseSpecificationGuid = Guid.NewGuid();
            Guid entityModelSpecificationGuid = Guid.NewGuid();
            Guid entityModelElementProjectionGuid = Guid.NewGuid();

            return string.Format(unformattedDataModel,
                solution.Id,
                dataContextSpecificationGuid,
                dataSourceSpecificationGuid,
                dataContextSpecificationGuid,
                databaseSpecificationGuid,
                entityModelSpecificationGuid,
                entityModelElementProjectionGuid);
        }

        /// <summary>
        /// Rekeys a column-name dictionary by entity property name, matching DataSourceName
        /// case-insensitively and taking the first match; null input returns null. For example,
        /// {"FLDIACTID": 42} with a member whose DataSourceName is "fldIActId" and whose Name is
        /// "ActivityId" becomes {"ActivityId": 42}.
        /// </summary>
        private static Dictionary<string, object> ConvertDataSourceNameToEntityProperty(EntityQuery queryType, IDictionary<string, object> values)
        {
            Dictionary<string, object> valuesByEntityProperty = null;

            if (values != null)
            {
                valuesByEntityProperty = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                var properties = queryType.ElementType.PersistentMembers;
                foreach (var value in values)
                {
                    var column = value.Key;
                    EntityProperty property = null;

                    foreach (var item in properties)
                    {
                        if (string.Compare(item.DataSourceName, column, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            property = item;
                            break;
                        }
                    }

                    // A column that matches no persistent member raises an error instead of being
                    // silently dropped.
                    if (property is null)
                        throw ThrowUtil.EntityPropertyDataSourceNameDoesNotExist(queryType.Name.LocalName, column);

                    // The result uses a case-insensitive comparer, so property names that differ
                    // only in case share one entry and the last value wins.
                    valuesByEntityProperty[property.Name] = value.Value;
                }
            }

            return valuesByEntityProperty;
        }
    }
}

/*
 * Loads stage item sets from the system data table identified by TableDataSourceGuid. Each row
 * becomes a WorkflowStageItemSet whose stages are deserialized from the XML in fldStages. A set
 * can also be turned back into a bindable row object with the same three columns. One shared
 * XmlSerializer for List<WorkflowStageItem> works in both directions, so stored XML and Items must
 * stay compatible with that type. Every lookup reads and deserializes the whole table again,
 * because nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Reads the stage sets from their system table (fldGuid, fldName, and fldStages holding the
    /// stages as XML) and converts a set to the row form the administration service stores.
    /// </summary>
    public sealed class WorkflowStageItemSetManager
    {
        /// <summary>
        /// The id of the system table that is passed to the data manager's GetDataTable.
        /// </summary>
        public static readonly Guid TableDataSourceGuid = new Guid("3A6E2D5B-91C4-4F07-B8D2-6C1E5A9F4B73");

        /// <summary>
        /// Created once for the process, because constructing an XmlSerializer generates
        /// serialization code for the type.
        /// </summary>
        private static readonly XmlSerializer stagesSerializer = new XmlSerializer(typeof(List<WorkflowStageItem>));

        private readonly IWorkflowEngine engine;

        public WorkflowStageItemSetManager(IWorkflowEngine engine)
        {
            Guard.ArgumentNotNull("engine", engine);
            this.engine = engine;
        }

        /// <summary>
        /// All stored sets, sorted by name.
        /// </summary>
        public IEnumerable<WorkflowStageItemSet> GetStageItemSets()
        {
            DataTable table;
            // The table comes back through the out parameter; a null table yields an empty
            // sequence.
            engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager.GetDataTable(TableDataSourceGuid, out table);
            if (table == null)
            {
                return Enumerable.Empty<WorkflowStageItemSet>();
            }

            // OrderBy on strings uses the default culture-sensitive comparer, and rows with a null
            // name sort first. ToList materializes the result, so callers can enumerate it
            // repeatedly without the table being read again.
            return table.AsEnumerable()
                .OrderBy(r => r.Field<string>("fldName"))
                .Select(ReadStageItemSet)
                .ToList();
        }

        public IEnumerable<string> GetStageItemSetNames()
        {
            // Each call reloads and deserializes every set just to read the names.
            return GetStageItemSets().Select(s => s.Name);
        }

        /// <summary>
        /// The set with the id; null when there is none.
        /// </summary>
        public WorkflowStageItemSet GetStageItemSet(Guid id)
        {
            // Loads all sets and scans them. If two rows share an id, the one whose name sorts
            // first is returned.
            return GetStageItemSets().FirstOrDefault(s => s.Id == id);
        }

        public static ISystemDefinitionObject ConvertStageItemSetToSystemDefinitionObject(WorkflowStageItemSet stageItemSet)
        {
            Guard.ArgumentNotNull("stageItemSet", stageItemSet);

            using (StringWriter writer = new StringWriter())
            {
                // Items are copied into a List so that the serializer sees exactly the
                // List<WorkflowStageItem> type it was built for.
                stagesSerializer.Serialize(writer, stageItemSet.Items.ToList());
                return new StageItemSetSystemDefinitionObject
                {
                    Id = stageItemSet.Id,
                    Name = stageItemSet.Name,
                    Stages = writer.ToString()
                };
            }
        }

        private static WorkflowStageItemSet ReadStageItemSet(DataRow row)
        {
            // Field<Guid> throws an InvalidCastException when fldGuid is DBNull, so every row
            // needs an id.
            WorkflowStageItemSet set = new WorkflowStageItemSet(row.Field<Guid>("fldGuid"));
            set.Name = row.Field<string>("fldName");

            string stages = row.Field<string>("fldStages");
            // Null or empty XML gives a set with no items instead of a deserialization error.
            if (!string.IsNullOrEmpty(stages))
            {
                using (StringReader reader = new StringReader(stages))
                {
                    foreach (WorkflowStageItem item in (List<WorkflowStageItem>)stagesSerializer.Deserialize(reader))
                    {
                        set.Items.Add(item);
                    }
                }
            }
            return set;
        }

        /// <summary>
        /// A stage set as a row of the system table.
        /// </summary>
        private sealed class StageItemSetSystemDefinitionObject : ISystemDefinitionObject
        {
            /// <summary>
            /// The binding names match the columns that ReadStageItemSet reads, so a stored object
            /// reads back as the same set.
            /// </summary>
            [DataBinding("fldGuid")]
            public Guid Id { get; set; }

            [DataBinding("fldName")]
            public string Name { get; set; }

            [DataBinding("fldStages")]
            public string Stages { get; set; }
        }
    }
}

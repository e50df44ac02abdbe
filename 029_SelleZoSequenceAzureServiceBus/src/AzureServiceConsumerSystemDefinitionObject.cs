/*
 * Stores and loads Azure Service Bus consumer definitions through the system data table of the
 * workflow definition service. ToSystemDefinitionObject copies a definition onto this object,
 * whose DataBinding attributes map each property to a column, and it encrypts the connection
 * string on the way. The lookups read the table's rows and pick one by name, one by GUID, or all
 * of them sorted by name. Each row is converted once into a read-only definition that is cached in
 * the row's State, so callers share that instance and must Clone it before editing.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.AzureServiceBus.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SelleZo.Sequence.AzureServiceBus
{
    internal sealed class AzureServiceConsumerSystemDefinitionObject : ISystemDefinitionObject
    {
        // {99D52A6E-009C-4D55-8771-B59C051B0BE9}
        internal static readonly Guid TableDataSourceGuid = new Guid("99D52A6E-009C-4D55-8771-B59C051B0BE9");

        [DataBinding("fldGuid")]
        public Guid Id { get; private set; }

        [DataBinding("fldConnectionString")]
        public string ConnectionString { get; private set; }

        [DataBinding("fldName")]
        public string Name { get; private set; }

        [DataBinding("fldEntityType")]
        public EntityTypes EntityType { get; private set; }

        [DataBinding("fldEntityPath")]
        public string EntityPath { get; private set; }

        internal static AzureServiceBusConsumerDefinition GetAzureServiceBusConsumer(string name, IServiceProvider provider)
        {
            // Names are compared ordinally and ignoring case, so "Orders" finds a row stored as
            // "ORDERS". If several rows match, the first one in table order wins.
            return GetAzureServiceBusConsumer(provider, record => String.Compare(record.Field<String>("fldName"), name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        internal static AzureServiceBusConsumerDefinition GetAzureServiceBusConsumer(Guid id, IServiceProvider provider)
        {
            return GetAzureServiceBusConsumer(provider, record => record.Field<Guid>("fldGuid") == id);
        }

        internal static IEnumerable<AzureServiceBusConsumerDefinition> GetAzureServiceBusConsumers(IServiceProvider provider)
        {
            IEnumerable<SystemDataRow> rows = GetAzureServiceBusConsumerRows(provider);
            IList<AzureServiceBusConsumerDefinition> items = new List<AzureServiceBusConsumerDefinition>();
            if (rows != null)
            {
                // Sorting uses the default string comparer, which is culture-sensitive. Each row
                // still goes through the cached conversion, so the list holds the same instances
                // that the single lookups return.
                foreach (var row in rows.OrderBy(r => r.Field<string>("fldName")))
                {
                    items.Add(DataRowToAzureServiceBusConsumerDefinition(row));
                }
            }
            return items;
        }

        internal static ISystemDefinitionObject ToSystemDefinitionObject(AzureServiceBusConsumerDefinition definition)
        {
            // The connection string is stored encrypted;
            // DataRowToAzureServiceBusConsumerDefinition decrypts it when loading.
            return new AzureServiceConsumerSystemDefinitionObject()
            {
                Id = definition.Id,
                Name = definition.Name,
                ConnectionString = Cryptography.Encrypt(definition.ConnectionString),
                EntityType = definition.EntityType,
                EntityPath = definition.EntityPath
            };
        }

        private static AzureServiceBusConsumerDefinition GetAzureServiceBusConsumer(IServiceProvider provider, Func<SystemDataRow, bool> selectPredicate)
        {
            AzureServiceBusConsumerDefinition consumerData = null;

            // A null result means the table was found but no row matched, because the row source
            // throws when the service, the manager or the table is missing.
            var row = GetAzureServiceBusConsumerRows(provider).FirstOrDefault(selectPredicate);

            if (row != null)
            {
                consumerData = DataRowToAzureServiceBusConsumerDefinition(row);
            }
            return consumerData;
        }

        private static IEnumerable<SystemDataRow> GetAzureServiceBusConsumerRows(IServiceProvider provider)
        {
            var cs = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
            if (cs == null)
                throw ThrowUtil.WorkflowDefinitionServiceRequired();

            var dm = cs.DataManager;
            if (dm == null)
                throw ThrowUtil.SystemDataManagerRequired();

            var data = dm.GetData(TableDataSourceGuid);
            // Only the first table of the returned data set is read. A null set, or one with no
            // tables, raises an error.
            if (data == null || data.Tables.Count == 0)
                throw ThrowUtil.AzureServiceBusConsumerDataTableRequired();

            return data.Tables[0].AsEnumerable().OfType<SystemDataRow>();
        }

        private static AzureServiceBusConsumerDefinition DataRowToAzureServiceBusConsumerDefinition(SystemDataRow row)
        {
            AzureServiceBusConsumerDefinition definition = (AzureServiceBusConsumerDefinition)row.State;

            if (definition == null)
            {
                // This is a double-checked lock: State is read again inside the lock, so two
                // threads that both saw null build only one definition for the row.
                lock (row.SyncRoot)
                {
                    definition = (AzureServiceBusConsumerDefinition)row.State;
                    if (definition == null)
                    {
                        definition = new AzureServiceBusConsumerDefinition(row.Field<Guid>("fldGuid"));
                        // BeginLoad lets the setters skip the read-only check. EndLoad and
                        // SetReadOnly(true) follow, and after them any setter call throws.
                        definition.BeginLoad();
                        definition.Name = row.Field<string>("fldName");

                        definition.ConnectionString = Cryptography.Decrypt(row.Field<string>("fldConnectionString"));

                        // The TryParse result is ignored, so a null or unrecognized fldEntityType
                        // leaves entityType at its default value instead of failing the load.
                        Enum.TryParse(row.Field<string>("fldEntityType"), out EntityTypes entityType);
                        definition.EntityType = entityType;

                        definition.EntityPath = row.Field<string>("fldEntityPath");

                        definition.EndLoad();
                        definition.SetReadOnly(true);

                        // The definition is stored only after it is fully loaded and marked
                        // read-only, so every later conversion of this row returns this same
                        // instance.
                        row.State = definition;
                    }
                }
            }

            return definition;            
        }
    }
}

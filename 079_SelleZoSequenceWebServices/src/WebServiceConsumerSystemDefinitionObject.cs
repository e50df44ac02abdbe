/*
 * Maps web service consumer definitions to and from rows of the system data source keyed by
 * TableDataSourceGuid. Lookups by name or by id, and the full listing, all fetch the table through
 * the SystemDataManager of the workflow definition service taken from the given provider. Each
 * selected row becomes a read-only WebServiceConsumerDefinition. ToSystemDefinitionObject goes the
 * other way, copying a definition into an instance whose data-bound properties use the same column
 * names that the row reader reads.
 */
using System;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Services.Utility;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Web.Services
{
    /// <summary>
    /// Holds one consumer definition flattened into scalar column values; all setters are private,
    /// so the values are fixed once ToSystemDefinitionObject has filled them in.
    /// </summary>
    internal sealed class WebServiceConsumerSystemDefinitionObject : ISystemDefinitionObject
    {
        /// <summary>
        /// Key of the system data source that holds the consumer rows;
        /// GetWebServiceConsumersDataTable passes it to SystemDataManager.GetData.
        /// </summary>
        internal static readonly Guid TableDataSourceGuid = new Guid("e1e33b70-8261-441f-af3a-f3597cf9308a");

        internal WebServiceConsumerSystemDefinitionObject()
        {
        }

        /// <summary>
        /// Each DataBinding column name here matches a column read in
        /// DataRowToWebServiceConsumerDefinition, so renaming one side alone breaks the round trip
        /// between definitions and rows.
        /// </summary>
        [DataBinding("fldGuid")]
        public Guid Id { get; private set; }

        [DataBinding("fldName")]
        public string Name { get; private set; }

        [DataBinding("fldDiscoveryUrl")]
        public string DiscoveryUrl { get; private set; }

        [DataBinding("fldDiscoveryData")]
        public byte[] DiscoveryData { get; private set; }

        [DataBinding("fldProtocolName")]
        public string ProtocolName { get; private set; }

        [DataBinding("fldHashString")]
        public string HashString { get; private set; }

        /// <summary>
        /// The credential type is stored as a byte: ToSystemDefinitionObject casts the enum to byte
        /// and DataRowToWebServiceConsumerDefinition casts it back, so its values must fit in 0 to
        /// 255.
        /// </summary>
        [DataBinding("fldCredentialType")]
        public byte CredentialType { get; private set; }

        [DataBinding("fldCredentialName")]
        public string CredentialName { get; private set; }

        internal static WebServiceConsumerDefinition GetWebServiceConsumer(IServiceProvider provider, string name)
        {
            WsGuard.ArgumentNotNull("provider", provider);
            WsGuard.ArgumentNotNullOrEmpty("name", name);

            // The name match ignores case, so "Orders" finds a row named "orders"; if several rows
            // match, the first in table order wins, and null comes back when none does.
            return GetWebServiceConsumer(provider, dr => string.Compare(dr.Field<string>("fldName"), name, true) == 0);
        }

        internal static WebServiceConsumerDefinition GetWebServiceConsumer(IServiceProvider provider, Guid id)
        {
            WsGuard.ArgumentNotNull("provider", provider);
            WsGuard.ArgumentNotEmpty("id", id);

            return GetWebServiceConsumer(provider, dr => dr.Field<Guid>("fldGuid") == id);
        }

        internal static System.Collections.Generic.IEnumerable<WebServiceConsumerDefinition> GetWebServiceConsumers(IServiceProvider provider)
        {
            WsGuard.ArgumentNotNull("provider", provider);

            DataTable dataTable = GetWebServiceConsumersDataTable(provider);

            System.Collections.Generic.IList<WebServiceConsumerDefinition> consumers = null;

            if (dataTable != null)
            {
                consumers = new System.Collections.Generic.List<WebServiceConsumerDefinition>();

                // Rows are sorted by fldName with the default string comparer, so the list comes
                // back in name order rather than table order.
                foreach (DataRow row in dataTable.AsEnumerable().OrderBy(r => r.Field<string>("fldName")))
                {
                    consumers.Add(DataRowToWebServiceConsumerDefinition(row));
                }
            }

            return consumers;
        }

        internal static ISystemDefinitionObject ToSystemDefinitionObject(WebServiceConsumerDefinition definition)
        {
            // Namespace is not copied because this object has no column for it, which is why rows
            // read back get an empty namespace.
            return new WebServiceConsumerSystemDefinitionObject
            {
                Id = definition.Id,
                Name = definition.Name,
                DiscoveryUrl = definition.DiscoveryUrl,
                DiscoveryData = definition.DiscoveryData,
                ProtocolName = definition.ProtocolName,
                HashString = definition.HashString,
                CredentialType = (byte)definition.CredentialType,
                CredentialName = definition.CredentialName
            };
        }

        private static WebServiceConsumerDefinition GetWebServiceConsumer(IServiceProvider provider, Func<DataRow, bool> selectPredicate)
        {
            WsGuard.ArgumentNotNull("dataManager", provider);

            WebServiceConsumerDefinition definition = null;

            // FirstOrDefault tests rows in table order and stops at the first one the predicate
            // accepts; a missing service, data manager or table throws before any row is tested.
            DataRow row = GetWebServiceConsumersDataTable(provider).AsEnumerable().FirstOrDefault(selectPredicate);
            if (row != null) definition = DataRowToWebServiceConsumerDefinition(row);

            return definition;
        }

        private static DataTable GetWebServiceConsumersDataTable(IServiceProvider provider)
        {
            IWorkflowDefinitionService definitionService = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
            // Each missing link in the chain from provider to definition service to data manager
            // to data set throws its own exception, so callers never get a partial result.
            if (definitionService == null) throw WsThrowUtil.WorkflowDefinitionServiceRequired();

            SystemDataManager dataManager = definitionService.DataManager;
            if (dataManager == null) throw WsThrowUtil.SystemDataManagerRequired();

            DataSet dataSet = dataManager.GetData(TableDataSourceGuid);
            // Only the first table of the returned data set is used; any other tables are ignored.
            if (dataSet == null || dataSet.Tables.Count == 0) throw WsThrowUtil.WebServiceConsumersDataTableRequired();

            return dataSet.Tables[0];
        }

        private static WebServiceConsumerDefinition DataRowToWebServiceConsumerDefinition(DataRow row)
        {
            // The table has no namespace column, so every loaded definition gets string.Empty as
            // its namespace.
            var definition = new WebServiceConsumerDefinition(
                row.Field<Guid>("fldGuid"),
                row.Field<string>("fldName"),
                row.Field<string>("fldDiscoveryUrl"),
                row.Field<byte[]>("fldDiscoveryData"),
                row.Field<string>("fldProtocolName"),
                string.Empty,
                row.Field<string>("fldHashString"),
                (CredentialType)row.Field<byte>("fldCredentialType"),
                row.Field<string>("fldCredentialName"));

            // Loaded definitions are read-only; WebServiceDiscoveryResult.UpdateWebServiceConsumer
            // calls SetReadOnly(false) on a definition before it changes it.
            definition.SetReadOnly(true);

            return definition;
        }
    }
}

/*
 * Reads web service listeners from the first table of the system data set under
 * TableDataSourceGuid. The data set is reached through the workflow definition service's data
 * manager, which comes from the caller's service provider. Each row becomes a
 * WebServiceListenerDefinition that is marked read-only. Lookups by name or by id scan the table
 * on each call and return null when nothing matches. ToSystemDefinitionObject goes the other way
 * and copies a definition into this column-bound object, whose private setters let only this class
 * fill it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
    /// <summary>
    /// Maps one row of the listener table in system data to a definition object, as
    /// <see cref="WebServiceConsumerSystemDefinitionObject"/> does for consumers; the DataBinding
    /// attributes name the columns each property is read from and written to.
    /// </summary>
    internal sealed class WebServiceListenerSystemDefinitionObject : ISystemDefinitionObject
    {
        /// <summary>
        /// Every read of listeners fetches the data set stored under this id.
        /// </summary>
        internal static readonly Guid TableDataSourceGuid = new Guid("5b0c8f2e-4d7a-4c61-9e3b-a2f1d6c84e17");

        /// <summary>
        /// Being internal, the constructor lets only code in this assembly create instances.
        /// </summary>
        internal WebServiceListenerSystemDefinitionObject()
        {
        }

        [DataBinding("fldGuid")]
        public Guid Id { get; private set; }

        [DataBinding("fldName")]
        public string Name { get; private set; }

        [DataBinding("fldUrl")]
        public string Url { get; private set; }

        /// <summary>
        /// Holds the WebServiceListenerAccessFlags of the definition as a byte; the value is cast
        /// both ways.
        /// </summary>
        [DataBinding("fldAccessFlags")]
        public byte AccessFlags { get; private set; }

        [DataBinding("fldDiscoveryData")]
        public byte[] DiscoveryData { get; private set; }

        [DataBinding("fldProtocolName")]
        public string ProtocolName { get; private set; }

        [DataBinding("fldNamespace")]
        public string Namespace { get; private set; }

        [DataBinding("fldHashString")]
        public string HashString { get; private set; }

        internal static WebServiceListenerDefinition GetWebServiceListener(IServiceProvider provider, string name)
        {
            WsGuard.ArgumentNotNull("provider", provider);
            WsGuard.ArgumentNotNullOrEmpty("name", name);

            // The name comparison ignores case, and if two rows match, the first one in table
            // order wins.
            return GetWebServiceListener(provider, dr => string.Compare(dr.Field<string>("fldName"), name, true) == 0);
        }

        internal static WebServiceListenerDefinition GetWebServiceListener(IServiceProvider provider, Guid id)
        {
            WsGuard.ArgumentNotNull("provider", provider);
            WsGuard.ArgumentNotEmpty("id", id);

            // The id is already known to be non-empty here.
            return GetWebServiceListener(provider, dr => dr.Field<Guid>("fldGuid") == id);
        }

        internal static IEnumerable<WebServiceListenerDefinition> GetWebServiceListeners(IServiceProvider provider)
        {
            WsGuard.ArgumentNotNull("provider", provider);

            // Sorted by name, so a null name comes first. ToList makes the result a fixed list
            // that no longer reads the table.
            return GetWebServiceListenersDataTable(provider).AsEnumerable()
                .OrderBy(r => r.Field<string>("fldName"))
                .Select(DataRowToWebServiceListenerDefinition)
                .ToList();
        }

        /// <summary>
        /// The listeners callers reach over HTTP (local or remote access), whose service
        /// descriptions can be browsed.
        /// </summary>
        internal static IEnumerable<WebServiceListenerDefinition> GetBrowsableWebServiceListeners(IServiceProvider provider)
        {
            // Keeps a listener when either flag is set, and drops it only when both are clear.
            return GetWebServiceListeners(provider)
                .Where(d => (d.AccessFlags & (WebServiceListenerAccessFlags.LocalServer | WebServiceListenerAccessFlags.RemoteServer)) != 0)
                .ToList();
        }

        internal static ISystemDefinitionObject ToSystemDefinitionObject(WebServiceListenerDefinition definition)
        {
            return new WebServiceListenerSystemDefinitionObject
            {
                Id = definition.Id,
                Name = definition.Name,
                Url = definition.Url,
                AccessFlags = (byte)definition.AccessFlags,
                DiscoveryData = definition.DiscoveryData,
                ProtocolName = definition.ProtocolName,
                Namespace = definition.Namespace,
                HashString = definition.HashString
            };
        }

        private static WebServiceListenerDefinition GetWebServiceListener(IServiceProvider provider, Func<DataRow, bool> selectPredicate)
        {
            // The whole table is fetched and scanned on every call, and nothing is cached.
            DataRow row = GetWebServiceListenersDataTable(provider).AsEnumerable().FirstOrDefault(selectPredicate);
            return row != null ? DataRowToWebServiceListenerDefinition(row) : null;
        }

        private static DataTable GetWebServiceListenersDataTable(IServiceProvider provider)
        {
            IWorkflowDefinitionService definitionService = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
            // Each missing link in the chain of service, data manager and data set throws its own
            // InvalidOperationException.
            if (definitionService == null) throw WsThrowUtil.WorkflowDefinitionServiceRequired();

            SystemDataManager dataManager = definitionService.DataManager;
            if (dataManager == null) throw WsThrowUtil.SystemDataManagerRequired();

            DataSet dataSet = dataManager.GetData(TableDataSourceGuid);
            // A data set with no tables is treated like a missing one.
            if (dataSet == null || dataSet.Tables.Count == 0) throw WsThrowUtil.WebServiceListenersDataTableRequired();

            // Only the first table is read, and any further tables are ignored.
            return dataSet.Tables[0];
        }

        private static WebServiceListenerDefinition DataRowToWebServiceListenerDefinition(DataRow row)
        {
            // For the Guid and byte columns, Field<T> throws on a DBNull value, while string and
            // byte[] columns return null.
            var definition = new WebServiceListenerDefinition(
                row.Field<Guid>("fldGuid"),
                row.Field<string>("fldName"),
                row.Field<string>("fldUrl"),
                (WebServiceListenerAccessFlags)row.Field<byte>("fldAccessFlags"),
                row.Field<byte[]>("fldDiscoveryData"),
                row.Field<string>("fldProtocolName"),
                row.Field<string>("fldNamespace"),
                row.Field<string>("fldHashString"));

            // Marked read-only before it is returned, so callers get definitions they can't
            // change.
            definition.SetReadOnly(true);

            return definition;
        }
    }
}

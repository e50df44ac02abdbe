/*
 * Represents a named SAP consumer, tied to a connection by name, whose Definitions model is held
 * either unpacked or as packed bytes, converting lazily between the two through
 * SAPConsumerProxyPackage. Rows loaded from storage arrive packed and unpack on first Model
 * access, which drops the bytes; reading Data repacks from the model when needed. HashString
 * combines the connection name with a hash of the packed bytes. Update and serialization clear the
 * cached forms so they are rebuilt from the current model. The static lookups read the consumer
 * table through the workflow definition service.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.SAPConnector.Models;
using SelleZo.Sequence.SAPConnector.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace SelleZo.Sequence.SAPConnector
{
    /// <summary>
    /// Neither constructor sets isReadOnly, so instances start writable; callers lock Name and
    /// ConnectionName with SetReadOnly(true).
    /// </summary>
    [Serializable]
    public sealed class SAPConsumerDefinition : ISystemDefinitionObject
    {
        #region Private Fields

        private readonly Guid id;
        private String name;
        private String connectionName;
        private Boolean isReadOnly;
        /// <summary>
        /// Packed form of the model; null while a loaded model is the only current form, and
        /// rebuilt from it by EnsureData.
        /// </summary>
        private Byte[] data;
        /// <summary>
        /// Unpacked model; null for row-loaded instances until Model is first read.
        /// </summary>
        private Definitions model;
        /// <summary>
        /// Cached hash; null means it is recomputed from connectionName and Data on next read.
        /// </summary>
        private String hashString;

        #endregion

        #region Instance Construction

        /// <summary>
        /// Starts with an empty model and no bytes, so the first Data read packs the empty model;
        /// name and connection name start null.
        /// </summary>
        internal SAPConsumerDefinition()
        {
            this.id = Guid.NewGuid();
            this.model = new Definitions();
        }

        /// <summary>
        /// Used for stored rows: keeps the packed bytes and stored hash as given, with no model
        /// until first access.
        /// </summary>
        internal SAPConsumerDefinition(Guid id, String name, String connectionName, Byte[] data, String hashString)
        {
            this.id = id;
            this.name = name;
            this.connectionName = connectionName;
            this.data = data;
            this.hashString = hashString;
        }

        #endregion

        #region Public Properties

        [DataBinding("fldGuid")]
        public Guid Id
        {
            get { return id; }
        }

        [DataBinding("fldName")]
        public String Name
        {
            get { return name; }
            
            set 
            { 
                // The name is not part of HashString, so changing it leaves the cached hash valid.
                ValidateState(); 
                name = value; 
            }
        }

        [DataBinding("fldConnectionName")]
        public String ConnectionName
        {
            get { return connectionName; }

            set 
            {
                ValidateState();
                
                connectionName = value; 
            }
        }

        public Boolean IsReadOnly
        {
            get { return isReadOnly; }
        }

        [DataBinding("fldData")]
        public Byte[] Data
        {
            // May pack the model on first read; the internal array itself is returned, not a copy.
            get { EnsureData(); return data; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// With a model loaded, the clone gets packed bytes (packed now if needed) and no model, so
        /// later edits to this model do not reach it. Without a model, the clone shares this data
        /// array and cached hash.
        /// </summary>
        public Object Clone()
        {
            Object clone = this.MemberwiseClone();
            if (model != null)
            {
                // The clone unpacks its own model from the packed bytes instead of sharing this one.
                ((SAPConsumerDefinition)clone).data = Data;
                ((SAPConsumerDefinition)clone).model = null;
            }
            ((SAPConsumerDefinition)clone).SetReadOnly(false);
            return clone;
        }

        #endregion

        #region Internal Properties

        internal Definitions Model
        {
            // Unpacks on first access; returns null when there is neither a model nor data.
            get { if (model == null) EnsureModel(); return model; }
        }

        /// <summary>
        /// Row-loaded instances keep the hash stored in fldHashString; it is only recomputed after
        /// Update or serialization clears it.
        /// </summary>
        [DataBinding("fldHashString")]
        internal String HashString
        {
            get { EnsureHashString(); return hashString; }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Call after changing the model: drops the bytes so the next Data read repacks, and drops
        /// the hash. Bytes are kept when no model is loaded, since they are then the only copy.
        /// </summary>
        internal void Update()
        {
            if (model != null)
                data = null;

            hashString = null;
        }

        internal void SetReadOnly(Boolean readOnly)
        {
            this.isReadOnly = readOnly;
        }

        /// <summary>
        /// Clears the hash and, if a model is loaded, the bytes, so the stream carries only the
        /// model and the hash is recomputed after reading back.
        /// </summary>
        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            hashString = null;
            if (model != null)
                data = null;
        }

        #endregion

        #region Private Methods

        private void ValidateState()
        {
            if (IsReadOnly)
                throw ThrowUtil.OperationOnReadOnlyItem();
        }

        /// <summary>
        /// Packs only when bytes are missing and a model exists; with neither, Data stays null.
        /// </summary>
        private void EnsureData()
        {
            if (data == null && model != null)
            {
                data = SAPConsumerProxyPackage.Pack(model); 
            }
        }

        private void EnsureModel()
        {
            if (model == null && data != null)
            {
                // Clearing data after unpacking leaves the model as the single form, so edits to
                // it cannot leave stale bytes behind.
                model = SAPConsumerProxyPackage.Unpack(data);
                data = null;
            }
        }

        private void EnsureHashString()
        {
            if (hashString == null)
            {
                // connectionName must be non-null here, since GetBytes throws on a null string.
                // UTF-16 gives two bytes per character, so a 4-character name puts 8 bytes ahead
                // of the definition hash.
                Byte[] nameAsBytes = Encoding.Unicode.GetBytes(connectionName);
                // Reading Data packs the model first if needed, so the hash always reflects the
                // current model.
                Byte[] defBytes = SAPConsumerProxyPackage.ComputeHash(Data);

                Byte[] hashBytes = new Byte[nameAsBytes.Length + defBytes.Length];

                Buffer.BlockCopy(nameAsBytes, 0, hashBytes, 0, nameAsBytes.Length);
                Buffer.BlockCopy(defBytes, 0, hashBytes, nameAsBytes.Length, defBytes.Length);

                MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
                Byte[] hashOfHash = md5Provider.ComputeHash(hashBytes);

                // MD5 yields 16 bytes, the exact length the Guid constructor needs; "N" formats
                // them as 32 hex digits without hyphens.
                hashString = new Guid(hashOfHash).ToString("N");
            }
        }

        #endregion


        #region Static

        /// <summary>
        /// Key passed to SystemDataManager.GetData for the consumer table.
        /// </summary>
        internal static readonly Guid TableDataSourceGuid = new Guid("5DFBAFDC-A1D8-445e-97A3-984113FB3C40");

        /// <summary>
        /// Name match ignores case and the first matching row wins among duplicates; returns null
        /// when there is no table, no rows or no match.
        /// </summary>
        internal static SAPConsumerDefinition GetConsumer(IServiceProvider provider, String consumerName)
        {
            Guard.ArgumentNotNull("provider", provider);
            Guard.ArgumentNotNullOrEmpty("consumerName", consumerName);

            SAPConsumerDefinition consumer = null;

            DataTable table = GetConsumerDefinitionDataTable(provider);

            if (table != null && table.Rows.Count > 0)
            {
                DataRow row = table.AsEnumerable().FirstOrDefault(dr => String.Compare(dr.Field<String>("fldName"), consumerName, true) == 0);

                if (row != null)
                {
                    consumer = CreateConsumerFromDataRow(row);
                }
            }

            return consumer;
        }

        /// <summary>
        /// Matches fldGuid exactly; returns null when no row has that id.
        /// </summary>
        internal static SAPConsumerDefinition GetConsumer(IServiceProvider provider, Guid consumerId)
        {
            Guard.ArgumentNotNull("provider", provider);
            Guard.ArgumentNotEmpty("consumerId", consumerId);

            SAPConsumerDefinition consumer = null;

            DataTable table = GetConsumerDefinitionDataTable(provider);

            if (table != null && table.Rows.Count > 0)
            {
                DataRow row = table.AsEnumerable().FirstOrDefault(dr => dr.Field<Guid>("fldGuid") == consumerId);

                if (row != null)
                {
                    consumer = CreateConsumerFromDataRow(row);
                }
            }

            return consumer;
        }

        /// <summary>
        /// Null when the table is null, otherwise every row sorted by name, each as a new writable
        /// instance.
        /// </summary>
        internal static IEnumerable<SAPConsumerDefinition> GetConsumers(IServiceProvider provider)
        {
            Guard.ArgumentNotNull("provider", provider);

            DataTable table = GetConsumerDefinitionDataTable(provider);

            IList<SAPConsumerDefinition> consumers = null;

            if (table != null)
            {
                consumers = new List<SAPConsumerDefinition>();

                foreach (DataRow row in table.AsEnumerable().OrderBy(r => r.Field<String>("fldName")))
                {
                    SAPConsumerDefinition c = CreateConsumerFromDataRow(row);
                    consumers.Add(c);
                }
            }

            return consumers;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Throws when the workflow definition service or its data manager is missing; reads the
        /// first table of the returned set.
        /// </summary>
        private static DataTable GetConsumerDefinitionDataTable(System.IServiceProvider provider)
        {
            IWorkflowDefinitionService service = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));

            if (service == null)
                throw ThrowUtil.WorkflowDefinitionServiceRequired();

            SystemDataManager manager = service.DataManager;

            if (manager == null)
                throw ThrowUtil.SystemDataManagerRequired();

            DataTable dataTable = manager.GetData(SAPConsumerDefinition.TableDataSourceGuid).Tables[0];

            return dataTable;
        }

        /// <summary>
        /// Values pass straight through, so a row with null fldData gives a consumer with neither
        /// model nor bytes.
        /// </summary>
        private static SAPConsumerDefinition CreateConsumerFromDataRow(DataRow row)
        {
            return new SAPConsumerDefinition(
                row.Field<Guid>("fldGuid"),
                row.Field<String>("fldName"), 
                row.Field<String>("fldConnectionName"), 
                row.Field<Byte[]>("fldData"), 
                row.Field<String>("fldHashString")); 
        }
       
        #endregion
    }
}

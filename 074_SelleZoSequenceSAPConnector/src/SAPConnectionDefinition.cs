/*
 * Holds a named SAP connection string that is read-only from construction, loaded from a system
 * data table found through the workflow definition service. The static lookups fetch the whole
 * table and then pick a row by name, ignoring case, or by id, or map every row sorted by name.
 * Each row becomes a new instance. Clone gives a writable copy. ToConnection and
 * ToERPContextConntectionString wrap the stored string in a Connection model and render it.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.SAPConnector.Models;
using SelleZo.Sequence.SAPConnector.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SelleZo.Sequence.SAPConnector
{
    /// <summary>
    /// Both constructors mark the instance read-only, and only Clone and SetReadOnly clear the
    /// flag. No member here changes the id, name or connection string after construction.
    /// </summary>
    [Serializable]
    public sealed class SAPConnectionDefinition : ISystemDefinitionObject, ICloneable
    {
        #region Private Fields

        private Guid id;
        private String connectionString;
        private String name;
        private Boolean isReadOnly;

        #endregion

        #region Instance Construction

        /// <summary>
        /// Assigns a fresh random Guid as the id; the other constructor is the one used when the id
        /// comes from a stored row.
        /// </summary>
        internal SAPConnectionDefinition(String name, String connectionString) : this(Guid.NewGuid(), name, connectionString)
        { 
        }

        internal SAPConnectionDefinition(Guid id, String name, String connectionString) 
        {
            this.id = id;
            this.name = name;
            this.connectionString = connectionString;

            this.isReadOnly = true;
        }

        #endregion


        #region Public Properties

        /// <summary>
        /// The DataBinding names match the column names that CreateConnectionFromDataRow reads.
        /// </summary>
        [DataBinding("fldGuid")]
        public Guid Id
        {
            get { return id; }
        }

        [DataBinding("fldConnectionString")]
        public String ConnectionString
        {
            get { return connectionString; }
        }

        [DataBinding("fldName")]
        public String Name
        {
            get { return name; }
        }

        public Boolean IsReadOnly
        {
            get { return isReadOnly; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the raw stored string, which is null if the row held none.
        /// </summary>
        public override String ToString()
        {
            return ConnectionString;
        }

        /// <summary>
        /// MemberwiseClone copies all fields; the copy then has its read-only flag cleared while
        /// this instance keeps its own.
        /// </summary>
        public Object Clone()
        {
            Object clone = this.MemberwiseClone();
            ((SAPConnectionDefinition)clone).SetReadOnly(false);
            return clone;
        }

        internal SelleZo.Sequence.SAPConnector.Models.Connection ToConnection()
        {
            return new SelleZo.Sequence.SAPConnector.Models.Connection(ConnectionString);
        }

        /// <summary>
        /// Builds a Connection from the stored string and renders it with the options false and
        /// true; what those flags select is decided by Connection.ToString.
        /// </summary>
        internal String ToERPContextConntectionString()
        {          
            return ToConnection().ToString(false, true);
        }

        #endregion

        #region Internal Methods

        internal void SetReadOnly(Boolean readOnly)
        {
            this.isReadOnly = readOnly;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Key passed to SystemDataManager.GetData for the connection table; only the first table
        /// of the returned set is read.
        /// </summary>
        internal static readonly Guid TableDataSourceGuid = new Guid("5F5AC8CB-A022-4f96-AE4E-6F82D8093BDC");

        /// <summary>
        /// Returns null when the table is null or empty or no row matches. The match ignores case,
        /// so "Prod" and "PROD" find the same row; with duplicate names the first row in table
        /// order wins.
        /// </summary>
        internal static SAPConnectionDefinition GetConnection(IServiceProvider provider, String connectionName)
        {
            Guard.ArgumentNotNull("provider", provider);
            Guard.ArgumentNotNullOrEmpty("connectionName", connectionName);

            SAPConnectionDefinition connection = null;

            DataTable table = GetConnectionDefinitionDataTable(provider); 

            if (table != null && table.Rows.Count > 0)
            {
                DataRow row = table.AsEnumerable().FirstOrDefault(dr => String.Compare(dr.Field<String>("fldName"), connectionName, true) == 0); 

                if (row != null)
                {
                    connection = CreateConnectionFromDataRow(row);
                }
            }

            return connection;
        }

        /// <summary>
        /// Same flow as the name lookup but matches fldGuid exactly; Field&lt;Guid&gt; throws on a
        /// row whose fldGuid is DBNull, since Guid is not nullable.
        /// </summary>
        internal static SAPConnectionDefinition GetConnection(IServiceProvider provider, Guid connectionId)
        {
            Guard.ArgumentNotNull("provider", provider);
            Guard.ArgumentNotEmpty("connectionId", connectionId);

            SAPConnectionDefinition connection = null;

            DataTable table = GetConnectionDefinitionDataTable(provider);

            if (table != null && table.Rows.Count > 0)
            {
                DataRow row = table.AsEnumerable().FirstOrDefault(dr => dr.Field<Guid>("fldGuid") == connectionId);

                if (row != null)
                {
                    connection = CreateConnectionFromDataRow(row);
                }
            }

            return connection;
        }

        /// <summary>
        /// Returns null, not an empty list, when the data table itself is null; an empty table
        /// gives an empty list. Rows are sorted by name with the default string comparer before
        /// mapping.
        /// </summary>
        internal static IEnumerable<SAPConnectionDefinition> GetConnections(IServiceProvider provider)
        {
            Guard.ArgumentNotNull("provider", provider);

            DataTable table = GetConnectionDefinitionDataTable(provider);

            IList<SAPConnectionDefinition> connections = null;

            if (table != null) 
            {
                connections = new List<SAPConnectionDefinition>();

                foreach (DataRow row in table.AsEnumerable().OrderBy(r => r.Field<String>("fldName")))
                {
                    SAPConnectionDefinition c = CreateConnectionFromDataRow(row);
                    connections.Add(c);
                }
            }

            return connections;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Throws when the workflow definition service or its data manager is missing, so the
        /// lookups above only see a null table if GetData's first table is null.
        /// </summary>
        private static DataTable GetConnectionDefinitionDataTable(System.IServiceProvider provider) 
        {
            IWorkflowDefinitionService service = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));

            if (service == null)
                throw ThrowUtil.WorkflowDefinitionServiceRequired();

            SystemDataManager manager = service.DataManager;

            if (manager == null)
                throw ThrowUtil.SystemDataManagerRequired();

            DataTable dataTable = manager.GetData(SAPConnectionDefinition.TableDataSourceGuid).Tables[0];

            return dataTable;
        }


        /// <summary>
        /// Each call builds a new read-only instance, so two lookups of the same row return
        /// distinct objects.
        /// </summary>
        private static SAPConnectionDefinition CreateConnectionFromDataRow(DataRow row)
        {
            return new SAPConnectionDefinition(
                row.Field<Guid>("fldGuid"),
                row.Field<String>("fldName"),
                row.Field<String>("fldConnectionString"));
        }

        private void ValidateState()
        {
            if (IsReadOnly)
                throw ThrowUtil.OperationOnReadOnlyItem();
        }

        #endregion
    }
}

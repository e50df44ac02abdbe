/*
 * Represents an SMTP connection record held in a system data table, reached through
 * IWorkflowDefinitionService.DataManager under TableDataSourceGuid. The static lookups fetch the
 * first table's rows, filter them by id or by name (case-insensitive), and turn a row into a
 * definition that is cached on the row's State. As a result, repeated lookups of the same row
 * return one shared read-only instance. Property setters pass through ValidateState, which allows
 * writes only between BeginLoad and EndLoad or while the instance is writable. Clone is the way to
 * get a writable copy of a cached instance.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Net.Email.Utility;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace SelleZo.Sequence.Net.Email
{
    [Serializable]
    public sealed class SmtpConnectionDefinition : ISystemDefinitionObject, ICloneable
    {
        /// <summary>
        /// This key is passed to DataManager.GetData, and only the first table of the returned data
        /// is read for connection rows.
        /// </summary>
        internal static readonly Guid TableDataSourceGuid = new Guid("0543B2E9-3595-45c4-BC57-9F44CF11B22A");

        Guid id;
        string name;
        string server;
        int port;
        string credentialName;
        bool ssl;
        bool isDefault;

        /// <summary>
        /// isReadOnly is true after the full constructor or after row loading; isLoading makes the
        /// setters skip the read-only check entirely.
        /// </summary>
        bool isReadOnly;
        bool isLoading;

        /// <summary>
        /// Leaves every other field at its default and the instance writable; the row loader fills
        /// it between BeginLoad and EndLoad and then seals it.
        /// </summary>
        internal SmtpConnectionDefinition(Guid id)
        {
            this.id = id;
        }

        internal SmtpConnectionDefinition(string name, string server, int port, string credentialName, bool ssl, bool isDefault)
            : this(Guid.NewGuid(), name, server, port, credentialName, ssl, isDefault)
        {
        }

        /// <summary>
        /// The instance finishes read-only, so any setter throws InvalidOperationException until a
        /// Clone is made.
        /// </summary>
        internal SmtpConnectionDefinition(Guid id, string name, string server, int port, string credentialName, bool ssl, bool isDefault)
        {
            this.id = id;
            this.name = name;
            this.server = server;
            this.port = port;
            this.credentialName = credentialName;
            this.ssl = ssl;
            this.isDefault = isDefault;
            this.isReadOnly = true;
        }

        [DataBinding("fldGuId")]
        public Guid Id
        {
            get { return id; }
        }

        [DataBinding("fldName")]
        public string Name
        {
            get { return name; }
            // ValidateState runs before the assignment, so a read-only instance is left unchanged
            // when it throws; every setter below follows the same pattern.
            set { ValidateState(); name = value; }
        }

        [DataBinding("fldServer")]
        public string Server
        {
            get { return server; }
            set { ValidateState(); server = value; }
        }

        [DataBinding("fldPort")]
        public int Port
        {
            get { return port; }
            set { ValidateState(); port = value; }
        }

        [DataBinding("fldCredentialName")]
        public string CredentialName
        {
            get { return credentialName; }
            set { ValidateState(); credentialName = value; }
        }

        [DataBinding("fldSsl")]
        public bool Ssl
        {
            get { return ssl; }
            set { ValidateState(); ssl = value; }
        }

        [DataBinding("fldDefault")]
        public bool Default
        {
            get { return isDefault; }
            set { ValidateState(); isDefault = value; }
        }

        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
        }

        /// <summary>
        /// MemberwiseClone copies every field, including the Id, so the clone shares its identity
        /// with the source but is writable. The source, which may be the instance cached on a row,
        /// keeps its read-only flag.
        /// </summary>
        public object Clone()
        {
            var clone = MemberwiseClone() as SmtpConnectionDefinition;
            clone.SetReadOnly(false);
            return clone;
        }

        internal void SetReadOnly(bool readOnly)
        {
            this.isReadOnly = readOnly;
        }

        /// <summary>
        /// Returns an empty list when there are no rows. Otherwise items are sorted by fldName
        /// using the default string comparer, and each comes from the per-row cache.
        /// </summary>
        internal static IEnumerable<SmtpConnectionDefinition> GetConnections(IServiceProvider provider)
        {
            var rows = GetConnectionRows(provider);
            IList<SmtpConnectionDefinition> items = new List<SmtpConnectionDefinition>();
            if (rows != null)
            {
                var ordering = rows.OrderBy(r => r.Field<string>("fldName"));
                foreach (var row in ordering)
                {
                    var item = DataRowToSmtpConnectionDefinition(row);
                    items.Add(item);
                }
            }
            return items;
        }
        /// <summary>
        /// When no row matches, an ItemDoesNotExistException is thrown whose message includes the
        /// requested id.
        /// </summary>
        public static SmtpConnectionDefinition GetConnection(IServiceProvider provider, Guid id)
        {
            SmtpConnectionDefinition item;
            if (!TryGetConnection(provider, id, out item))
                throw ThrowUtil.ConnectionNotFound(string.Format(CultureInfo.CurrentCulture, Resources.Rs.ExConnectionNotFoundById, id));
            return item;
        }
        public static bool TryGetConnection(IServiceProvider provider, Guid id, out SmtpConnectionDefinition connection)
        {
            return TryGetConnection<Guid>(provider, "fldGuid", field => field == id, out connection);
        }
        public static SmtpConnectionDefinition GetConnection(IServiceProvider provider, string name)
        {
            SmtpConnectionDefinition item;
            if (!TryGetConnection(provider, name, out item))
                throw ThrowUtil.ConnectionNotFound(string.Format(CultureInfo.CurrentCulture, Resources.Rs.ExConnectionNotFoundByName, name));
            return item;
        }
        /// <summary>
        /// Names are compared ordinally and case-insensitively, so "Main" finds "MAIN". If several
        /// rows match, the first one in table order wins.
        /// </summary>
        public static bool TryGetConnection(IServiceProvider provider, string name, out SmtpConnectionDefinition connection)
        {
            return TryGetConnection<string>(provider, "fldName", (field) => String.Compare(field, name, StringComparison.OrdinalIgnoreCase) == 0, out connection);
        }

        /// <summary>
        /// Each row's column value is read as T and tested until the predicate matches. The out
        /// value stays null when the method returns false.
        /// </summary>
        static bool TryGetConnection<T>(IServiceProvider provider, string columnName, Func<T, bool> selectPredicate, out SmtpConnectionDefinition connection)
        {
            connection = null;
            var rows = GetConnectionRows(provider);
            var item = rows.FirstOrDefault(dr => selectPredicate(dr.Field<T>(columnName)));
            if (null != item)
            {
                connection = DataRowToSmtpConnectionDefinition(item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// InvalidOperationException is thrown for each missing link in turn: the service, its
        /// DataManager, then missing data or no tables. Rows that are not SystemDataRow are dropped
        /// by OfType.
        /// </summary>
        static IEnumerable<SystemDataRow> GetConnectionRows(IServiceProvider provider)
        {
            var defSrv = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
            if (defSrv == null)
                throw ThrowUtil.WorkflowDefinitionServiceRequired();
            var manager = defSrv.DataManager;
            if (manager == null)
                throw ThrowUtil.SystemDataManagerRequired();
            var data = manager.GetData(TableDataSourceGuid);
            if (data == null || data.Tables.Count == 0)
                throw ThrowUtil.SmtpConnectionsDataTableRequired();
            return data.Tables[0].AsEnumerable().OfType<SystemDataRow>();
        }

        internal void BeginLoad()
        {
            this.isLoading = true;
        }
        internal void EndLoad()
        {
            this.isLoading = false;
        }
        /// <summary>
        /// isLoading is checked before the read-only flag, so the loader can assign properties
        /// whatever that flag says.
        /// </summary>
        void ValidateState()
        {
            if (this.isLoading)
                return;
            if (this.IsReadOnly)
                throw ThrowUtil.OperationOnReadOnlyItem();
        }

        static IEnumerable<SystemDataRow> GetFileTransferConnectionRows(IServiceProvider provider)
        {
            var defSrv = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
            if (defSrv == null)
                throw ThrowUtil.WorkflowDefinitionServiceRequired();
            var manager = defSrv.DataManager;
            if (manager == null)
                throw ThrowUtil.SystemDataManagerRequired();
            var data = manager.GetData(TableDataSourceGuid);
            return data.Tables[0].AsEnumerable().OfType<SystemDataRow>();
        }

        private static SmtpConnectionDefinition DataRowToSmtpConnectionDefinition(DataRow row)
        {
            return new SmtpConnectionDefinition(
                row.Field<Guid>("fldGuId"),
                row.Field<string>("fldName"),
                row.Field<string>("fldServer"),
                row.Field<Int32>("fldPort"),
                row.Field<string>("fldCredentialName"),
                row.Field<bool>("fldSsl"),
                row.Field<bool>("fldDefault"));
        }

        /// <summary>
        /// This is double-checked locking. State is read without a lock, then read again under
        /// row.SyncRoot, so only one thread builds the instance and all callers get the same
        /// object. The instance is stored in State only after every field is set and
        /// SetReadOnly(true) has sealed it.
        /// </summary>
        private static SmtpConnectionDefinition DataRowToSmtpConnectionDefinition(SystemDataRow row)
        {
            var item = (SmtpConnectionDefinition)row.State;
            if (item == null)
            {
                lock (row.SyncRoot)
                {
                    item = (SmtpConnectionDefinition)row.State;
                    if (item == null)
                    {
                        item = new SmtpConnectionDefinition(row.Field<Guid>("fldGuid"));
                        item.BeginLoad();
                        item.Name = row.Field<string>("fldName");
                        item.Server = row.Field<string>("fldServer");
                        item.Port = row.Field<int>("fldPort");
                        item.CredentialName = row.Field<string>("fldCredentialName");
                        item.Ssl = row.Field<bool>("fldSsl");
                        item.Default = row.Field<bool>("fldDefault");
                        item.EndLoad();
                        item.SetReadOnly(true);
                        row.State = item;
                    }
                }
            }
            return item;
        }
    }
}

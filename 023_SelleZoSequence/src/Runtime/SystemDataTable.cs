/*
 * Data table whose rows are SystemDataRow instances and which, like its rows, carries a
 * caller-defined State object and returns itself as SyncRoot.
 */
using System.Data;

namespace SelleZo.Sequence.Runtime
{
    public sealed class SystemDataTable : System.Data.DataTable
    {
        private object state;

        internal SystemDataTable()
        { }

        internal SystemDataTable(string tableName) : base(tableName)
        { }

        public object SyncRoot
        {
            get { return this; }
        }

        public object State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// DataTable uses this override together with NewRowFromBuilder, so NewRow creates
        /// SystemDataRow objects instead of plain rows.
        /// </summary>
        protected override System.Type GetRowType()
        {
            return typeof(SystemDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new SystemDataRow(builder);
        }
    }
}

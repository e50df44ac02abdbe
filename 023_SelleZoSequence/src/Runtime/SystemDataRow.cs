/*
 * Data row that carries one caller-defined State object and returns itself as SyncRoot, so code
 * can lock on the row directly.
 */
using System.Data;

namespace SelleZo.Sequence.Runtime
{
    public sealed class SystemDataRow : System.Data.DataRow
    {
        private object state;

        internal SystemDataRow(System.Data.DataRowBuilder builder) : base(builder)
        {

        }

        public object SyncRoot
        {
            get { return this; }
        }

        public object State
        {
            get { return state; }
            set { state = value; }
        }
    }
}

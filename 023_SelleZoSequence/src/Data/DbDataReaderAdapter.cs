/*
 * Exposes DataAdapter's protected Fill so an open IDataReader can load its rows into a DataTable.
 */
using System.Data;
using System.Data.Common;

namespace SelleZo.Sequence.Data
{
    internal sealed class DbDataReaderAdapter : DataAdapter
    {
        public int FillFromReader(DataTable dataTable, IDataReader dataReader)
        {
            return this.Fill(dataTable, dataReader);
        }
    }
}

using System;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Provides data about the number of rows affected by a table data source operation.
    /// </summary>
    public class DbTableDataSourceStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Left at 0 when the parameterless constructor is used.
        /// </summary>
        private readonly int rowsEffected;

        /// <summary>
        /// Initializes a new instance of the <see cref="DbTableDataSourceStatusEventArgs"/> class.
        /// </summary>
        public DbTableDataSourceStatusEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbTableDataSourceStatusEventArgs"/> class.
        /// </summary>
        /// <param name="rowsEffected">The number of affected rows.</param>
        public DbTableDataSourceStatusEventArgs(int rowsEffected)
        {
            this.rowsEffected = rowsEffected;
        }

        /// <summary>
        /// Gets the number of affected rows.
        /// </summary>
        public int RowsEffected
        {
            get { return rowsEffected; }
        }
    }
}

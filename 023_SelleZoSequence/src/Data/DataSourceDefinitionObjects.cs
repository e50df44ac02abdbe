/*
 * Delegate for handlers of table data source status events.
 */
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Data
{
	public delegate void DbTableDataSourceStatusEventHandler(object sender, DbTableDataSourceStatusEventArgs e);
}

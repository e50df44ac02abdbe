/*
 * Declares a table of data rows that can also create a row.
 */
namespace SelleZo.Sequence.Linq;
public interface IDataTable : IEntityTable<IDataRow>
{
	IDataRow CreateRow();
}

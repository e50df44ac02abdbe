/*
 * Lists the data source operations: default, or submitting changes.
 */
namespace SelleZo.Sequence.Linq;

enum LinqDataSourceOperation
{
	Default,
	SubmitChanges
}

/*
 * Lists the two sort directions for entity query ordering.
 */
namespace SelleZo.Sequence.Linq;

enum EntityQuerySortDirection
{
	Ascending,
	Descending
}

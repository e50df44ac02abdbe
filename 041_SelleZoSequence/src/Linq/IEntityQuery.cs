/*
 * Declares an orderable untyped query that exposes its entity query type.
 */
using System.Linq;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Linq;

public interface IEntityQuery : IOrderedQueryable
{
	EntityQuery QueryType
	{
		get;
	}
}

/*
 * Declares a typed, enumerable query view that can be exposed as IQueryable.
 */
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Linq;

public interface IEntityQueryView<T> : IEntityQueryView, IEnumerable<T>
{
	IQueryable<T> AsQueryable();
}

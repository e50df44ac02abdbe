using System.Linq;

namespace SelleZo.Sequence.Linq;

/// <summary>
/// Typed queryable that exposes the EntityQuery definition it runs.
/// </summary>
public interface IEntityQuery<T> : IEntityQuery, IOrderedQueryable<T>
{
}

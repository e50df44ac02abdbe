namespace SelleZo.Sequence.Linq;

/// <summary>
/// Typed paged view.
/// </summary>
public interface IPagedEntityQueryView<T> : IPagedEntityQueryView, IEntityQueryView<T>
{
}

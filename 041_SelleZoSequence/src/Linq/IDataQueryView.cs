namespace SelleZo.Sequence.Linq;

/// <summary>
/// View over the rows of an untyped query.
/// </summary>
public interface IDataQueryView : IEntityQueryView<IDataRow>
{
}

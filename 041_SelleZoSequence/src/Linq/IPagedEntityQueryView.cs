/*
 * Declares a view with settable page size and index, and a total count.
 */
namespace SelleZo.Sequence.Linq;

public interface IPagedEntityQueryView : IEntityQueryView
{
	int PageSize
	{
		get;
		set;
	}
	int PageIndex
	{
		get;
		set;
	}
	int TotalItemCount
	{
		get;
	}
}

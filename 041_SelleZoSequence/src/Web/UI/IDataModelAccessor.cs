/*
 * Declares access to a settable data model.
 */
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Web.UI;

public interface IDataModelAccessor
{
	DataModel DataModel
	{
		get;
		set;
	}
}

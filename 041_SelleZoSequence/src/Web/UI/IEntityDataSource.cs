/*
 * Declares a data source that names its query and exposes the query type, with insert, update and
 * delete switches.
 */
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Web.UI;

public interface IEntityDataSource
{
	string QueryName
	{
		get;
		set;
	}
	EntityQuery QueryType
	{
		get;
	}
	bool EnableInsert
	{
		get;
		set;
	}
	bool EnableUpdate
	{
		get;
		set;
	}
	bool EnableDelete
	{
		get;
		set;
	}
}

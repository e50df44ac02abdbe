/*
 * Declares a bindable query view with parameters and a settable sort expression, and its factory.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Linq;

public interface IEntityQueryView : IBindingListView, ITypedList
{
	IDictionary<string, object> Parameters
	{
		get;
	}
	string SortExpression
	{
		get;
		set;
	}
}

/// <summary>
/// Views come from a query, or from a query type, a data source and split in and out parameters;
/// paged views wrap an existing view.
/// </summary>
interface IEntityQueryViewFactory
{
	IEntityQueryView CreateView(IEntityQuery query, EntityQueryViewContext context);
	IEntityQueryView CreateView(EntityQuery queryType
		, object dataSource
		, IDictionary<string, object> inParameters
		, IDictionary<string, object> outParameters
		, EntityQueryViewContext context);
	IPagedEntityQueryView CreatePagedView(IEntityQueryView view);
}

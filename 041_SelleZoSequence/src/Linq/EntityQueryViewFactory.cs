/*
 * Creates views over entity queries for a fixed element type T: IDataRow elements get the data-row
 * view and every other type gets EntityQueryView<T>. The explicit interface members let callers
 * that know T only at runtime, such as AsPaged, use the factory through IEntityQueryViewFactory.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Linq
{
	internal sealed class EntityQueryViewFactory<T> : IEntityQueryViewFactory
	{
		public EntityQueryViewFactory()
		{
		}

		#region Internal Methods

		internal IEntityQueryView CreateView(IEntityQuery query, EntityQueryViewContext context)
		{
			var type = typeof(T);
			if (typeof(IDataRow) == type)
			{
				return new DataQueryView(new DataQueryViewData(query, context));
			}

			return new EntityQueryView<T>(new EntityQueryViewData<T>(query, context));
		}

		internal IEntityQueryView CreateView(EntityQuery queryType, object dataSource, IDictionary<string, object> inParameters,
			IDictionary<string, object> outParameters, EntityQueryViewContext context)
		{
			var type = typeof(T);
			// Raw data is wrapped first, and the same IDataRow test then picks the view type.
			var data = EntityQueryViewRawData.Create(dataSource);
			if (typeof(IDataRow) == type)
			{
				return new DataQueryView(new DataQueryViewData(queryType, data, inParameters, outParameters, context));
			}
			else
			{
				return new EntityQueryView<T>(new EntityQueryViewData<T>(queryType, data, inParameters, outParameters, context));
			}
		}

		/// <summary>
		/// A view that is already paged is returned as it is; any other view must be an
		/// EntityQueryView&lt;T&gt;, or the cast throws.
		/// </summary>
		internal IPagedEntityQueryView CreatePagedView(IEntityQueryView view)
		{
			if (view is IPagedEntityQueryView)
			{
				return (IPagedEntityQueryView)view;
			}

			return ((EntityQueryView<T>)view).AsPaged();
		}

		#endregion

		#region IEntityQueryViewFactory Members

		IEntityQueryView IEntityQueryViewFactory.CreateView(IEntityQuery query, EntityQueryViewContext context)
		{
			return CreateView(query, context);
		}

		IEntityQueryView IEntityQueryViewFactory.CreateView(EntityQuery queryType, object dataSource, IDictionary<string, object> inParameters, IDictionary<string, object> outParameters, EntityQueryViewContext context)
		{
			return CreateView(queryType, dataSource, inParameters, outParameters, context);
		}

		IPagedEntityQueryView IEntityQueryViewFactory.CreatePagedView(IEntityQueryView view)
		{
			return CreatePagedView(view);
		}

		#endregion
	}
}

using System.Collections;
using System.Linq;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// The rows a view data stands for: either a query not run yet, or items already read. A total
	/// count, when known, is the size of the whole result a page was cut from.
	/// </summary>
	internal sealed class EntityQueryViewDataProxy
	{
		private EntityQueryViewDataProxy(IQueryable query, IList items, int totalItemCount)
		{
			this.Query = query;
			this.Items = items;
			this.TotalItemCount = totalItemCount;
		}

		internal IQueryable Query { get; private set; }

		internal IList Items { get; private set; }

		/// <summary>
		/// -1 when the total is the number of rows itself.
		/// </summary>
		internal int TotalItemCount { get; private set; }

		internal static EntityQueryViewDataProxy FromQuery(IQueryable query, int totalItemCount)
		{
			return new EntityQueryViewDataProxy(query, null, totalItemCount);
		}

		internal static EntityQueryViewDataProxy FromItems(IList items, int totalItemCount)
		{
			return new EntityQueryViewDataProxy(null, items, totalItemCount);
		}
	}
}

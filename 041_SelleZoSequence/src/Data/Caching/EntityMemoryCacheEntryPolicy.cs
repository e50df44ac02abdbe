using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Data.Caching
{
	/// <summary>
	/// How long a cache entry lives (a sliding period, or a fixed period from when it is stored when
	/// the sliding one is zero) and the queries whose data changes remove it.
	/// </summary>
	internal sealed class EntityMemoryCacheEntryPolicy
	{
		internal EntityMemoryCacheEntryPolicy()
		{
			this.Dependencies = new List<EntityQuery>();
		}

		internal TimeSpan SlidingExpiration { get; set; }

		internal TimeSpan AbsoluteExpirationRelativeToNow { get; set; }

		internal IList<EntityQuery> Dependencies { get; private set; }
	}
}

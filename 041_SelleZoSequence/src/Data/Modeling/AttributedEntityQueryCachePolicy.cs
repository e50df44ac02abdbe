/*
 * Reads a query's cache settings from its EntityQueryAttribute. With no attribute, caching is off,
 * expiration is Absolute, the duration is 0 and VaryByParameters is false.
 */
using SelleZo.Sequence.DataAnnotations;

namespace SelleZo.Sequence.Data.Modeling
{
	internal class AttributedEntityQueryCachePolicy : EntityQueryCachePolicy
	{
		private EntityQueryAttribute queryAttribute;

		internal AttributedEntityQueryCachePolicy(EntityQueryAttribute queryAttribute)
		{
			this.queryAttribute = queryAttribute;
		}

		public override bool Enabled
		{
			get
			{
				// The constructor accepts null, so each getter checks the attribute itself.
				return queryAttribute != null && this.queryAttribute.CacheEnabled;
			}
		}

		public override EntityQueryCacheExpirationMode ExpirationMode
		{
			get
			{
				if (queryAttribute != null)
					return this.queryAttribute.CacheExpirationMode;

				return EntityQueryCacheExpirationMode.Absolute;
			}
		}

		public override int Duration
		{
			get
			{
				if (queryAttribute != null)
					return queryAttribute.CacheDuration;

				return default(int);
			}
		}

		public override bool VaryByParameters
		{
			get
			{
				return queryAttribute != null && queryAttribute.CacheVaryByParameters;
			}
		}
	}
}

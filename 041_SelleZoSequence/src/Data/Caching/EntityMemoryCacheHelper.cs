using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Data.Caching
{
	internal static class EntityMemoryCacheHelper
	{
		/// <summary>
		/// The query's cache policy as an entry policy: its duration (seconds) sliding or absolute,
		/// and the query itself as dependency, so changes to its data source drop the entry.
		/// </summary>
		internal static EntityMemoryCacheEntryPolicy CreateCacheEntryPolicy(EntityQuery query)
		{
			var cachePolicy = query.CachePolicy;
			var duration = TimeSpan.FromSeconds(cachePolicy.Duration);
			var policy = new EntityMemoryCacheEntryPolicy();

			if (cachePolicy.ExpirationMode == EntityQueryCacheExpirationMode.Sliding)
				policy.SlidingExpiration = duration;
			else
				policy.AbsoluteExpirationRelativeToNow = duration;

			policy.Dependencies.Add(query);
			return policy;
		}

		/// <summary>
		/// A hash of the prefix and the parameter values (names compared without case, in name
		/// order), so that each set of values gets its own entry.
		/// </summary>
		internal static string GenerateCacheEntryKeyParametersHash(string prefix, IDictionary<string, object> parameters)
		{
			var text = new StringBuilder(prefix ?? string.Empty);
			if (parameters != null)
			{
				foreach (var pair in parameters.OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
				{
					text.Append('|').Append(pair.Key.ToUpperInvariant()).Append('=');
					if (pair.Value != null)
						text.Append(pair.Value.GetType().FullName).Append(':').Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
				}
			}

			using (var sha = SHA256.Create())
			{
				return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text.ToString()))).Replace("-", string.Empty);
			}
		}
	}
}

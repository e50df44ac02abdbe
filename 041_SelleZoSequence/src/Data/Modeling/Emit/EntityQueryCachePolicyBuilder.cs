using System;
using System.Dynamic;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Mappings;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Linq.Framework;
using SelleZo.Sequence.Linq.Query;
using SelleZo.Sequence.Linq.Caching;
using SelleZo.Sequence.Data.Converters;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    /// <summary>
    /// Defines caching properties for a query.
    /// </summary>
    public sealed class EntityQueryCachePolicyBuilder
    {
        /// <summary>
        /// Every property here reads from and writes to the query's attribute directly, so any edit
        /// changes that attribute at once.
        /// </summary>
        private EntityQueryAttribute attribute;

        internal EntityQueryCachePolicyBuilder(EntityQueryAttribute attribute)
        {
            this.attribute = attribute;
        }

        /// <summary>
        /// Gets or sets a value indicating whether cache is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if caching is enabled; otherwise, <c>false</c>.
        /// </value>
 		[DisplayName("Enable")]
        [Category("Caching")]
        public bool Enabled
        {
            get
            {
                return attribute.CacheEnabled;
            }
            set
            {
                attribute.CacheEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the expiration model used by the cache entry.
        /// </summary>
        /// <value>
        /// A <see cref="EntityQueryCacheExpirationMode"/> enumeration member.
        /// </value>
        [DisplayName("Type")]
        [Category("Caching")]
        public EntityQueryCacheExpirationMode ExpirationMode
        {
            get
            {
                return attribute.CacheExpirationMode;
            }
            set
            {
                attribute.CacheExpirationMode = value;
            }
        }

        /// <summary>
        /// Gets or sets how long the data is cached.
        /// </summary>
        /// <value>
        /// The length of time that a cache instance remains valid before it expires.
        /// </value>
        [DisplayName("Interval (Sec.)")]
        [Category("Caching")]
        [EntityQueryCachePolicyDuration]
        public int Duration
        {
            get
            {
                return attribute.CacheDuration;
            }
            set
            {
                attribute.CacheDuration = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether cache is varied by parameter values.
        /// </summary>
        /// <value>
        ///   <c>true</c> if caching is varied by parameter values; otherwise, <c>false</c>.
        /// </value>
        [DisplayName("By parameter")]
        [Category("Caching")]
        public bool VaryByParameters
        {
            get
            {
                return attribute.CacheVaryByParameters;
            }
            set
            {
                attribute.CacheVaryByParameters = value;
            }
        }
    }
}

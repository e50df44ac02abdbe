namespace SelleZo.Sequence.Data.Modeling
{
    /// <summary>
    /// Provides basic information for the caching policy of a <see cref="EntityQuery"/> instance.
    /// </summary>
    public abstract class EntityQueryCachePolicy
    {
        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether caching is enabled. Default value is value is <see langword="false"/>.
        /// </summary>
        public abstract bool Enabled { get; }

        /// <summary>
        /// When overridden in a derived class, gets the cache expiration mode. Default value is <see cref="EntityQueryCacheExpirationMode.Absolute"/>.
        /// </summary>
        public abstract EntityQueryCacheExpirationMode ExpirationMode { get; }

        /// <summary>
        /// When overridden in a derived class, gets the cache duration in seconds. Default value is 0.
        /// </summary>
        public abstract int Duration { get; }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether native paramater values should be used as volatile keys. . Default value is <see langword="false"/>.
        /// </summary>
        public abstract bool VaryByParameters { get; }
    }
}

using System;
using System.ComponentModel;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    /// Represents the instance of SmartObject.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EntityQueryAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityQueryAttribute"/> class.
        /// </summary>
        public EntityQueryAttribute()
        {
            // Set in the constructor to match [DefaultValue(300)]; that attribute alone would not
            // initialise the auto-property. Other defaults stay false, null or the first enum
            // member, so caching is off unless CacheEnabled is set.
            this.CacheDuration = 300;
        }

        /// <summary>
        /// Gets or sets the type of an element.
        /// </summary>
        /// <value>The type of an element.</value>
        public string ElementType { get; set; }

        /// <summary>
        /// Gets or sets the name of the data source.
        /// </summary>
        /// <value>The name of the data source.</value>
        public string DataSource { get; set; }

        /// <summary>
        /// Gets or sets the reference path.
        /// </summary>
        /// <value>The reference path.</value>
        public string ReferencePath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether authentication should be bypassed.
        /// </summary>
        /// <value><c>true</c> if authentication should be bypassed; otherwise, <c>false</c>.</value>
        public bool BypassAuthentication { get; set; }

        /// <summary>
        /// Gets or sets the type kind.
        /// </summary>
        /// <value>The type kind.</value>
        public EntityQueryTypeKind TypeKind { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether allows inserting.
        /// </summary>
        /// <value><c>true</c> if allows inserting; otherwise, <c>false</c>.</value>
        public bool CanInsert { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether allows editing.
        /// </summary>
        /// <value><c>true</c> if allows editing; otherwise, <c>false</c>.</value>
        public bool CanEdit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether allows deleting.
        /// </summary>
        /// <value><c>true</c> if allows deleting; otherwise, <c>false</c>.</value>
        public bool CanDelete { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether cache is enabled.
        /// </summary>
        /// <value><c>true</c> if cache is enabled; otherwise, <c>false</c>.</value>
        public bool CacheEnabled { get; set; }

        /// <summary>
        /// Gets or sets the cache expiration mode.
        /// </summary>
        /// <value>The cache expiration mode.</value>
        public EntityQueryCacheExpirationMode CacheExpirationMode { get; set; }

        /// <summary>
        /// Gets or sets the cache duration.
        /// </summary>
        /// <value>The cache duration.</value>
        [DefaultValue(300)]
        public int CacheDuration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether cache takes into account input parameters.
        /// </summary>
        /// <value><c>true</c> if cache takes into account input parameters; otherwise, <c>false</c>.</value>
        public bool CacheVaryByParameters { get; set; } 
    }
}

using System;
using System.ComponentModel;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    /// Represents a property inside a SmartObject.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class EntityPropertyAttribute : EntityMemberAttribute
    {
        private string dataSourceName;
        private string dataSourceType;
        private string dataSourceExpression;
        /// <summary>
        /// Every flag below defaults to false, except IsPersistent, which reads true until it is
        /// explicitly set.
        /// </summary>
        private bool isPrimaryKey;
        private bool isSystem;
        private bool isIdentity;
        private bool isVersion;
        private bool isGenerated;
        private bool isComputed;
        private bool isPersistent;
        private EntityPropertySyncMode syncMode;
        private bool nullable;
        private string defaultValue;
        /// <summary>
        /// Zero when not set; the shown code does not give zero or negative values any special
        /// meaning.
        /// </summary>
        private int maxLength;
        private string dependsOn;
        /// <summary>
        /// These two flags record explicit assignment; only IsPersistent changes its reported value
        /// because of one.
        /// </summary>
        private bool nullableSpecified;
        private bool isPersistentSpecified;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityPropertyAttribute"/> class.
        /// </summary>
        public EntityPropertyAttribute()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the data source.
        /// </summary>
        /// <value>The name of the data source.</value>
        public string DataSourceName
        {
            get { return this.dataSourceName; }
            set { this.dataSourceName = value; }
        }

        /// <summary>
        /// Gets or sets the type of the data source.
        /// </summary>
        /// <value>The type of the data source.</value>
        public string DataSourceType
        {
            get { return this.dataSourceType; }
            set { this.dataSourceType = value; }
        }

        /// <summary>
        /// Gets or sets the data source expression.
        /// </summary>
        /// <value>The data source expression.</value>
        public string DataSourceExpression
        {
            get { return this.dataSourceExpression; }
            set { this.dataSourceExpression = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is primary key.
        /// </summary>
        /// <value><c>true</c> if this instance is primary key; otherwise, <c>false</c>.</value>
        public bool IsPrimaryKey
        {
            get { return this.isPrimaryKey; }
            set { this.isPrimaryKey = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is system.
        /// </summary>
        /// <value><c>true</c> if this instance is system; otherwise, <c>false</c>.</value>
        public bool IsSystem
        {
            get { return this.isSystem; }
            set { this.isSystem = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is identity.
        /// </summary>
        /// <value><c>true</c> if this instance is identity; otherwise, <c>false</c>.</value>
        public bool IsIdentity
        {
            get { return this.isIdentity; }
            set { this.isIdentity = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is version.
        /// </summary>
        /// <value><c>true</c> if this instance is version; otherwise, <c>false</c>.</value>
        public bool IsVersion
        {
            get { return this.isVersion; }
            set { this.isVersion = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is generated.
        /// </summary>
        /// <value><c>true</c> if this instance is generated; otherwise, <c>false</c>.</value>
        public bool IsGenerated
        {
            get { return this.isGenerated; }
            set { this.isGenerated = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is computed.
        /// </summary>
        /// <value><c>true</c> if this instance is computed; otherwise, <c>false</c>.</value>
        public bool IsComputed
        {
            get { return this.isComputed; }
            set { this.isComputed = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is persistent.
        /// </summary>
        /// <value><c>true</c> if this instance is persistent; otherwise, <c>false</c>.</value>
        [DefaultValue(true)]
        public bool IsPersistent
        {
            // Unset reads as true, matching [DefaultValue(true)]; once set, it returns the stored
            // value, so an explicit false is kept.
            get { return !this.isPersistentSpecified || this.isPersistent; }
            // Setting the value, even to true, also sets the flag, and the flag is never cleared.
            set { this.isPersistent = value; this.isPersistentSpecified = true; }
        }

        /// <summary>
        /// Gets or sets the sync mode.
        /// </summary>
        /// <value>The sync mode.</value>
        public EntityPropertySyncMode SyncMode
        {
            get { return this.syncMode; }
            set { this.syncMode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is nullable.
        /// </summary>
        /// <value><c>true</c> if the property is nullable; otherwise, <c>false</c>.</value>
        public bool Nullable
        {
            get { return this.nullable; }
            // The flag lets callers tell an explicit false from an unset value; unlike
            // IsPersistent, the getter does not change when the flag is unset.
            set { this.nullable = value; this.nullableSpecified = true; }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>The default value of the property.</value>
        public string DefaultValue
        {
            get { return this.defaultValue; }
            set { this.defaultValue = value; }
        }

        /// <summary>
        /// Gets or sets the maximum length.
        /// </summary>
        /// <value>The maximum length of the property.</value>
        public int MaxLength
        {
            // Stored as given, with no range check.
            get { return this.maxLength; }
            set { this.maxLength = value; }
        }

        /// <summary>
        /// Gets or sets the comma-separated list of dependencies.
        /// </summary>
        /// <value>The dependencies.</value>
        public string DependsOn
        {
            // Kept as one raw string; the comma separation is not parsed or checked here.
            get { return this.dependsOn; }
            set { this.dependsOn = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Nullable"/> was explicitly specified. 
        /// </summary>
        /// <value><c>true</c> if nullable was specified; otherwise, <c>false</c>.</value>
        internal bool NullableSpecified
        {
            get { return this.nullableSpecified; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="IsPersistent"/> property was explicitly specified. 
        /// </summary>
        /// <value><c>true</c> if persistent was specified; otherwise, <c>false</c>.</value>
        internal bool IsPersistentSpecified
        {
            get { return this.isPersistentSpecified; }
        }

        #endregion
    }
}

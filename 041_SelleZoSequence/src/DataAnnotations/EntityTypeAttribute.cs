using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    /// Represents a type of a SmartObject.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EntityTypeAttribute : Attribute
    {
        private string dataSource;
        private string displayMember;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityTypeAttribute"/> class.
        /// </summary>
        public EntityTypeAttribute()
        {
        }

        /// <summary>
        /// Gets or sets the name of the data source.
        /// </summary>
        /// <value>The name of the data source.</value>
        public string DataSource
        {
            get { return this.dataSource; }
            set { this.dataSource = value; }
        }

        /// <summary>
        /// Gets or sets the name of the display member.
        /// </summary>
        /// <value>The name of the display member.</value>
        public string DisplayMember
        {
            get { return this.displayMember; }
            set { this.displayMember = value; }
        }
    }
}

using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Web.UI.Design
{
    /// <summary>
    /// Represents a data field schema in the <see cref="IEntityDesignerDataSourceView"/> object.
    /// </summary>
    public interface IEntityDataSourceFieldSchema
    {
        /// <summary>
        /// Gets the name of an entity property.
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Gets the entity property represented by the current field schema.
        /// </summary>
        EntityProperty Property { get; }

    }
}

using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Web.UI.Design
{
    /// <summary>
    /// Represents the entity named query schema in the <see cref="IEntityDesignerDataSourceView"/>.
    /// </summary>
    public interface IEntityDataSourceViewSchema
    {
        /// <summary>
        /// Gets the name of the entity query.
        /// </summary>
        String Name
        {
            // Read-only here; this name labels the query that Query returns.
            get;
        }

        /// <summary>
        /// Gets the entity query represented by the schema.
        /// </summary>
        EntityQuery Query
        {
            // Read-only; GetProperties describes the fields of this query as an array of field
            // schemas, one per entity property.
            get;
        }

        /// <summary>
        /// Gets a collection of field schema representing properties of the entity named query schema.
        /// </summary>
        IEntityDataSourceFieldSchema[] GetProperties();

    }
}

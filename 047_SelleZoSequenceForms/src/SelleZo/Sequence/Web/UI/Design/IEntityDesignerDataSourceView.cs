using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Reflection;

namespace SelleZo.Sequence.Web.UI.Design
{
    /// <summary>
    /// Represents the schema information for entity managed by the
    /// <see cref="EntityDataSource" /> control.
    /// </summary>
    public interface IEntityDesignerDataSourceView
    {
        /// <summary>
        /// Gets a <see cref="IEntityDataSourceViewSchema" /> object, which contains data view schema.
        /// </summary>
        IEntityDataSourceViewSchema GetSchema();

        /// <summary>
        /// Gets a <see cref="IEntityDataSourceViewSchema" /> object, which contains data view schema, using the 
        /// specified filter.
        /// </summary>
        /// <param name="filter">The delegate that represents method to determine
        /// whether to include a schema field.</param>
        IEntityDataSourceViewSchema GetSchema(EntityDataSourceFieldSchemaFilter filter);
    }
}

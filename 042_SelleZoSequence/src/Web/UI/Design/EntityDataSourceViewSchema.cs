/*
 * Exposes the fields of a designer's entity query to the design-time data-binding schema
 * interfaces. Both field accessors build their list from the members of the element type of the
 * designer's current EntityQuery, optionally narrowed by a filter predicate given at construction,
 * and copy it into an array. Name and Query read from the designer on every call, so results
 * follow the designer's state at that moment.
 */
namespace SelleZo.Sequence.Web.UI.Design
{
    using System.Collections.Generic;
    using System.Web.UI.Design;

    /// <summary>
    /// Provides information about a schema view.
    /// </summary>
    internal sealed class EntityDataSourceViewSchema : IDataSourceViewSchema, IEntityDataSourceViewSchema
    {
        private EntityDataSourceDesignerBase designer;
        /// <summary>
        /// Optional predicate; when null, every member of the element type is included.
        /// </summary>
        private EntityDataSourceFieldSchemaFilter filter;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceViewSchema" /> class.
        /// </summary>
        internal EntityDataSourceViewSchema(EntityDataSourceDesignerBase designer)
            : this(designer, null)
        {
        }

        internal EntityDataSourceViewSchema(EntityDataSourceDesignerBase designer, EntityDataSourceFieldSchemaFilter filter)
        {
            this.designer = designer;
            this.filter = filter;
        }

        public string Name
        {
            get
            {
                // The cast requires the designer's component to implement IEntityDataSource;
                // otherwise it throws InvalidCastException.
                return ((IEntityDataSource)designer.Component).QueryName;
            }
        }

        public SelleZo.Sequence.Data.Modeling.EntityQuery Query
        {
            get
            {
                return designer.EntityQuery;
            }
        }

        IDataSourceFieldSchema[] IDataSourceViewSchema.GetFields()
        {
            // Each call returns a new array; when the query or its element type is unset, the
            // array is empty rather than null.
            IDataSourceFieldSchema[] value = GetFields().ToArray();

            return value;
        }

        public IDataSourceViewSchema[] GetChildren()
        {
            return null;
        }

        IEntityDataSourceFieldSchema[] IEntityDataSourceViewSchema.GetProperties()
        {
            IEntityDataSourceFieldSchema[] value = GetFields().ToArray();

            return value;
        }

        /// <summary>
        /// Keeps the order of Members; for example, with three members and a filter that accepts
        /// only one, the list holds one schema.
        /// </summary>
        private List<EntityDataSourceFieldSchema> GetFields()
        {
            List<EntityDataSourceFieldSchema> result = new List<EntityDataSourceFieldSchema>();

            SelleZo.Sequence.Data.Modeling.EntityQuery query = designer.EntityQuery;
            if (query != null)
            {
                SelleZo.Sequence.Data.Modeling.EntityType elementType = query.ElementType;
                if (elementType != null)
                {
                    foreach (SelleZo.Sequence.Data.Modeling.EntityProperty member in elementType.Members)
                    {
                        EntityDataSourceFieldSchema schema = new EntityDataSourceFieldSchema(member);

                        // The filter is called once for each member, with a schema that wraps that
                        // member.
                        if (filter == null || filter(schema))
                        {
                            result.Add(new EntityDataSourceFieldSchema(member));
                        }
                    }
                }
            }

            return result;
        }
    }
}

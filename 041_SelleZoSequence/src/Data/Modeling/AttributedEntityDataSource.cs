/*
 * Wraps a reflected context member carrying EntityDataSourceAttribute as a data source named after
 * the member within the container's namespace, taking its alias and type kind from the attribute.
 */
using System;
using SelleZo.Sequence.DataAnnotations;

namespace SelleZo.Sequence.Data.Modeling
{
    internal class AttributedEntityDataSource : EntityDataSource
    {
        private EntityContainer container;
        private EntityDataSourceAttribute ds;
        private EntityName name;

        internal AttributedEntityDataSource(EntityContainer container, IReflectedMember contextMember)
        {
            this.container = container;
            // The attribute is read once and kept, and Alias and TypeKind read through it on each
            // call.
            this.ds = (EntityDataSourceAttribute)contextMember.GetAttribute(typeof(EntityDataSourceAttribute));
            this.name = new EntityName(contextMember.Name, this.container.Namespace);
        }

        public override EntityContainer Container
        {
            get { return this.container; }
        }

        public override EntityName Name
        {
            get { return this.name; }
        }

        public override String Alias
        {
            get { return this.ds.Alias; }
        }

        public override EntityDataSourceTypeKind TypeKind
        {
            get
            {
                // A non-null inherited Table overrides the attribute and forces the kind to Table;
                // otherwise the attribute's TypeKind is returned.
                if (this.Table != null)
                    return EntityDataSourceTypeKind.Table;

                return this.ds.TypeKind;
            }
        }
    }
}

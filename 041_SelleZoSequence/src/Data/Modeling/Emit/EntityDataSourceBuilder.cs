using System;
using System.ComponentModel;

using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    /// <summary>
    /// Provides a means to define a source of data.
    /// </summary>
    /// <remarks>
    /// <see cref="EntityDataSourceBuilder"/> instances are essentially used
    /// to replicate entities locally when the data is stored in a remote database source.
    /// </remarks>
    public sealed class EntityDataSourceBuilder : IEntityModelBuilderElement
    {
        /// <summary>
        /// Name and State live on the builder; Alias and TypeKind are kept on the attribute.
        /// </summary>
        private EntityContainerBuilder container;
        private string name;
        private object state;
        private EntityDataSourceAttribute attribute;

        internal EntityDataSourceBuilder(EntityContainerBuilder container, string name, EntityDataSourceAttribute attribute)
        {
            this.container = container;
            this.name = name;
            this.attribute = attribute;
        }

        /// <summary>
        /// Gets the <see cref="EntityContainerBuilder"/> instance associated 
        /// with the EntityDataSourceBuilder instance.
        /// </summary>
        [IgnoreValidation]
        public EntityContainerBuilder Container
        {
            get { return container; }
        }

        /// <summary>
        /// Gets or sets the name of the data source.
        /// </summary>
        public string Name
        {
            // Renaming changes how GetDataSource and RemoveDataSource find this builder, since
            // both match on Name.
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets an replication alias for all replicated entities defined
        /// on the referenced data source.
        /// </summary>
        public string Alias
        {
            get { return attribute.Alias; }
            set { attribute.Alias = value; }
        }

        /// <summary>
        /// Gets or sets the kind of source of data that is represented by this
        /// EntityDataSourceBuilder instance.
        /// </summary>
        public EntityDataSourceTypeKind TypeKind
        {
            get { return attribute.TypeKind; }
            set { attribute.TypeKind = value; }
        }

        /// <summary>
        /// Gets or sets an object that contains state information for the runtime.
        /// </summary>
        public object State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// Gets the data source attribute that was used to create this instance.
        /// </summary>
        internal EntityDataSourceAttribute Attribute
        {
            get { return attribute; }
        }

        #region IEntityModelBuilderElement Implementation

        /// <summary>
        /// Data sources report their container as parent.
        /// </summary>
        IEntityModelBuilderElement IEntityModelBuilderElement.Parent
        {
            get { return Container; }
        }

        #endregion
    }
}

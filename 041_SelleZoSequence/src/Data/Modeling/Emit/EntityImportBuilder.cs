using System;
using System.ComponentModel;

using SelleZo.Sequence.DataAnnotations;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    /// <summary>
    /// Provides a means to define an import.
    /// </summary>
    public sealed class EntityImportBuilder : IEntityModelBuilderElement
    {
        /// <summary>
        /// Only Namespace and Alias are stored on the attribute, which Build adds unchanged to the
        /// context type.
        /// </summary>
        private EntityModelBuilder model;
        private object state;
        private EntityImportAttribute attribute;

        internal EntityImportBuilder(EntityModelBuilder model, EntityImportAttribute importAttr)
        {
            this.model = model;
            attribute = importAttr;
        }

        /// <summary>
        /// Gets the <see cref="Model"/> to which the builder belongs.
        /// </summary>
        public EntityModelBuilder Model
        {
            get { return model; }
        }

        /// <summary>
        /// Gets or sets the import namespace.
        /// </summary>
        public string Namespace
        {
            get { return attribute.Namespace; }
            set { attribute.Namespace = value; }
        }

        /// <summary>
        /// Gets or sets an alias for the import namespace.
        /// </summary>
        public string Alias
        {
            get { return attribute.Alias; }
            set { attribute.Alias = value; }
        }

        /// <summary>
        /// Gets a value indicating whether an alias exist for the import namespace.
        /// </summary>
        public bool IsAliased
        {
            // An empty alias counts as no alias, the same as null.
            get { return !string.IsNullOrEmpty(this.Alias); }
        }

        /// <summary>
        /// Gets or sets an object that contains state information for the runtime.
        /// </summary>
        [Browsable(false)]
        public object State
        {
            get { return state; }
            set { state = value; }
        }

        internal EntityImportAttribute Attribute
        {
            get { return attribute; }
        }

        #region IEntityModelBuilderElement Implementation

        /// <summary>
        /// Imports belong to the model rather than the container, so they report no parent.
        /// </summary>
        IEntityModelBuilderElement IEntityModelBuilderElement.Parent
        {
            get { return null; }
        }

        #endregion
    }
}

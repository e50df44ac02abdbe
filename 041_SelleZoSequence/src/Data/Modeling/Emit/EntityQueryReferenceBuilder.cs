/*
 * Describes a container query that points elsewhere through ReferencePath rather than holding its
 * own parameters or cache policy. The name and State are kept on the builder, while ReferencePath
 * and TypeKind are read from and written to the shared EntityQueryAttribute. The container is
 * reported as its parent element.
 */
namespace SelleZo.Sequence.Data.Modeling.Emit
{
    using System;
    using System.ComponentModel;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.DataAnnotations;

    [ValidationProvider(typeof(EntityQueryReferenceBuilderValidationProvider))]
    public sealed class EntityQueryReferenceBuilder : IEntityModelBuilderElement
    {
        private EntityContainerBuilder container;
        private string name;
        /// <summary>
        /// Opaque value for callers; nothing in this class reads it.
        /// </summary>
        private object state;
        private EntityQueryAttribute attribute;

        internal EntityQueryReferenceBuilder(EntityContainerBuilder container, string name, EntityQueryAttribute attribute)
        {
            this.container = container;
            this.name = name;
            this.attribute = attribute;
        }

        [IgnoreValidation]
        public EntityContainerBuilder Container
        {
            get
            {
                return this.container;
            }
        }

        /// <summary>
        /// The name is held on the builder only, so renaming leaves the attribute untouched.
        /// </summary>
        [EntityQueryNameValidator]
        [Category("General")]
        [DisplayName("(Name)")]
        public String Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public String ReferencePath
        {
            get
            {
                // Read from the attribute on each access, so changes made through the attribute
                // elsewhere show up here.
                return this.attribute.ReferencePath;
            }
            set
            {
                this.attribute.ReferencePath = value;
            }
        }

        public EntityQueryTypeKind TypeKind
        {
            get
            {
                return this.attribute.TypeKind;
            }
            set
            {
                this.attribute.TypeKind = value;
            }
        }

        public Object State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }

        internal EntityQueryAttribute Attribute
        {
            get
            {
                return this.attribute;
            }
        }

        #region IEntityModelBuilderElement Members

        /// <summary>
        /// The container is this reference's parent in the tree of model builder elements.
        /// </summary>
        IEntityModelBuilderElement IEntityModelBuilderElement.Parent
        {
            get { return this.Container; }
        }

        #endregion
    }
}

using System;
using System.ComponentModel;

using SelleZo.Sequence.DataAnnotations;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    /// <summary>
    /// Provides a means to define an annotation.
    /// </summary>
    public sealed class EntityAnnotationBuilder : IEntityModelBuilderElement
    {
        /// <summary>
        /// The model is kept only so callers can reach it through Model; the interface Parent below
        /// still returns null.
        /// </summary>
        private EntityModelBuilder model;
        private object content;
        private object state;
        /// <summary>
        /// Every setting except State is stored on this attribute, which ContextTypeBuilder.Build
        /// adds as-is to the generated context type.
        /// </summary>
        private EntityAnnotationAttribute attribute;

        internal EntityAnnotationBuilder(EntityModelBuilder model, EntityAnnotationAttribute annotationAttr)
        {
            this.model = model;
            attribute = annotationAttr;
        }

        #region Public Properties

        /// <summary>
        /// Gets the <see cref="Model"/> to which the builder belongs.
        /// </summary>
        public EntityModelBuilder Model
        {
            get { return model; }
        }

        /// <summary>
        /// Gets or sets the annotation tag name.
        /// </summary>
        /// <remarks>
        /// The annotation tag name is the element name in an XML markup.
        /// </remarks>
        public string Name
        {
            get { return attribute.Name; }
            set { attribute.Name = value; }
        }

        /// <summary>
        /// Gets or sets the annotation namespace.
        /// </summary>
        public string Namespace
        {
            get { return attribute.Namespace; }
            set { attribute.Namespace = value; }
        }

        /// <summary>
        /// Gets or sets the annotation content.
        /// </summary>
        /// <value>
        /// A string of valid XML.
        /// </value>
        public string RawContent
        {
            get { return attribute.RawContent; }
            // RawContent and Content exclude each other: setting one clears the other, so at most
            // one of them is non-null after any set.
            set
            {
                attribute.RawContent = value;
                // Drops any object content so it cannot coexist with the raw XML just assigned.
                content = null;
            }
        }

        /// <summary>
        /// Gets or sets the annotation object content.
        /// </summary>
        /// <value>
        /// An object that can be serialized.
        /// </value>
        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                // Clears the raw XML on the attribute, so the attribute handed to the context type
                // no longer carries any text content.
                attribute.RawContent = null;
            }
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

        #endregion

        #region Internal Properties

        internal EntityAnnotationAttribute Attribute
        {
            get { return attribute; }
        }

        #endregion

        #region IEntityModelBuilderElement Implementation

        /// <summary>
        /// Annotations hang off the model rather than the container, so they report no parent
        /// element.
        /// </summary>
        IEntityModelBuilderElement IEntityModelBuilderElement.Parent
        {
            get { return null; }
        }

        #endregion
    }
}

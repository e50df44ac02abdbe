using System;
using System.ComponentModel;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Utility.Design;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
    #region MultiBindingItem

    /// <summary>
    /// A source item whose value comes from its child items; it may nest inside another item or be
    /// a binding's root.
    /// </summary>
    [ParseChildren(typeof(SourceBindingItemBase))]
    public sealed class MultiSourceBindingItem : SourceBindingItemBase
    {
        #region Fields

        /// <summary>
        /// Stores bindings collection.
        /// </summary>
        private SourceBindingItemCollection bindings;

        /// <summary>
        /// Stores value converter.
        /// </summary>
        private object converter;

        /// <summary>
        /// Stores value converter parameter.
        /// </summary>
        private object converterParameter;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiSourceBindingItem"/> class.
        /// </summary>
        public MultiSourceBindingItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiSourceBindingItem"/> class.
        /// </summary>
        /// <param name="parentBindingItem">The parent binding item.</param>
        internal MultiSourceBindingItem(BindingItemBase parentBindingItem)
            : base(parentBindingItem)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiSourceBindingItem"/> class.
        /// </summary>
        /// <param name="binding">The binding.</param>
        internal MultiSourceBindingItem(BindingBase binding)
            : base(binding)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the child source binding items.
        /// </summary>
        /// <value>The child source binding items.</value>
        [PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false), DefaultValue((string)null)]
        public SourceBindingItemCollection Bindings
        {
            get
            {
                if (bindings == null)
                {
                    // Created on first access with this item as owner, so children can reach their
                    // parent.
                    bindings = new SourceBindingItemCollection(this);
                }

                return bindings;
            }
        }

        /// <summary>
        /// Gets or sets the converter.
        /// </summary>
        /// <value>The converter.</value>
        [DefaultValue((string)null), Category("Data")]
        [TypeConverter(typeof(ValueConverterTypeConverter))]
        public object Converter
        {
            get { return converter; }
            set { converter = value; }
        }

        /// <summary>
        /// Gets or sets the value converter parameter.
        /// </summary>
        /// <value>The value converter parameter.</value>
        [DefaultValue((string)null), Category("Data")]
        [TypeConverter(typeof(ValueConverterTypeConverter))]
        public object ConverterParameter
        {
            get { return converterParameter; }
            set { converterParameter = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the expression for this instance.
        /// </summary>
        /// <param name="bindingExpression">The binding expression.</param>
        /// <returns>An instance of <see cref="SourceBindingItemExpressionBase"/> class.</returns>
        internal override SourceBindingItemExpressionBase CreateExpression(BindingExpression bindingExpression)
        {
            // Each evaluation gets a new expression bound to the given binding expression.
            return new MultiSourceBindingItemExpression(this, bindingExpression);
        }

        #endregion
    }

    #endregion
}

/*
 * Declares a binding whose target is a named property of one control and whose source is a set of
 * child source items plus a converter and converter parameter. ParseChildren lets markup list
 * SourceBindingItemBase children, which land in the Bindings collection of a lazily created
 * MultiSourceBindingItem. Converter, converter parameter and culture live on that source item.
 * Control ID, control property, format string, encoding and empty-string handling live on a lazily
 * created TargetBindingItem. The target-side converter members return null and reject assignment.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using SelleZo.Sequence.Utility.Design;

namespace SelleZo.Sequence.Web.UI
{

    /// <summary>
    /// Child elements in markup must be SourceBindingItemBase instances; they are parsed into
    /// Bindings.
    /// </summary>
    [ParseChildren(typeof(SourceBindingItemBase))]
    public sealed class MultiSourceBinding : BindingBase, IBindingTargetContainer
    {
        #region Fields

        private MultiSourceBindingItem sourceBinding;
        private TargetBindingItem targetBinding;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiSourceBinding"/> class.
        /// </summary>
        public MultiSourceBinding()
        {
        }

        #endregion

        #region Properties

        #region Target Binding Item

        /// <summary>
        /// Identifies the target control; IDReferenceProperty lets the designer list control IDs.
        /// </summary>
        [DefaultValue(""), Category("Data"), IDReferenceProperty]
        public string ControlID
        {
            get { return TargetBinding.ControlID; }
            set { TargetBinding.ControlID = value; }
        }

        /// <summary>
        /// Unlike ControlBinding, a specific property of the target control receives the value.
        /// </summary>
        [DefaultValue(""), Category("Data")]
        public string ControlProperty
        {
            get { return TargetBinding.ControlProperty; }
            set { TargetBinding.ControlProperty = value; }
        }

        [DefaultValue(false), Category("Data")]
        public bool ConvertEmptyStringToNull
        {
            get { return TargetBinding.ConvertEmptyStringToNull; }
            set { TargetBinding.ConvertEmptyStringToNull = value; }
        }

        [DefaultValue(""), Category("Data")]
        public string FormatString
        {
            get { return TargetBinding.FormatString; }
            set { TargetBinding.FormatString = value; }
        }

        #endregion

        #region Source Binding Item

        /// <summary>
        /// Read-only wrapper over the source item's collection; markup fills it, and creating it is
        /// left to the source item's lazy getter.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false), DefaultValue((string)null)]
        public SourceBindingItemCollection Bindings
        {
            get { return SourceBinding.Bindings; }
        }

        /// <summary>
        /// The type converter turns the markup string into the converter object stored on the
        /// source item.
        /// </summary>
        [DefaultValue((string)null), Category("Data")]
        [TypeConverter(typeof(ValueConverterTypeConverter))]
        public object Converter
        {
            get { return SourceBinding.Converter; }
            set { SourceBinding.Converter = value; }
        }

        [DefaultValue((string)null), Category("Data")]
        [TypeConverter(typeof(ValueConverterTypeConverter))]
        public object ConverterParameter
        {
            get { return SourceBinding.ConverterParameter; }
            set { SourceBinding.ConverterParameter = value; }
        }

        /// <summary>
        /// Stored on the source item here, whereas ControlBinding keeps its culture on the target
        /// item.
        /// </summary>
        [DefaultValue((CultureInfo)null), Category("Data")]
        public CultureInfo Culture
        {
            get { return SourceBinding.Culture; }
            set { SourceBinding.Culture = value; }
        }

        [DefaultValue(false), Category("Data")]
        public bool HtmlEncode
        {
            get { return TargetBinding.HtmlEncode; }
            set { TargetBinding.HtmlEncode = value; }
        }

        #endregion

        /// <summary>
        /// Created on first access, so markup setters and Bindings always find an item.
        /// </summary>
        internal MultiSourceBindingItem SourceBinding
        {
            get
            {
                if (sourceBinding == null)
                {
                    sourceBinding = new MultiSourceBindingItem(this);
                }

                return sourceBinding;
            }
        }

        internal TargetBindingItem TargetBinding
        {
            get
            {
                if (targetBinding == null)
                {
                    targetBinding = new TargetBindingItem(this);
                }

                return targetBinding;
            }
        }

        internal override SourceBindingItemBase SourceBindingItemBase
        {
            get { return SourceBinding; }
        }

        internal override TargetBindingItemBase TargetBindingItemBase
        {
            get { return TargetBinding; }
        }

        #endregion
        #region Target Binding Item Members

        /// <summary>
        /// Converters belong to the source side here; the target side has none and refuses one.
        /// </summary>
        object IBindingTargetContainer.Converter
        {
            get { return null; }
            set { throw new NotSupportedException(); }
        }

        object IBindingTargetContainer.ConverterParameter
        {
            get { return null; }
            set { throw new NotSupportedException(); }
        }
        #endregion
    }

}

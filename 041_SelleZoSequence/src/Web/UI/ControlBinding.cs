/*
 * Declares a binding that ties one data field of the data item to a whole control located by
 * ControlID, with no control property. The public properties are a markup facade over two lazily
 * created items. Source settings (field, type, default) go to a ControlSourceBindingItem. Display
 * settings (control id, format, culture, encoding, empty-string handling) go to a
 * TargetBindingItem. CreateExpression builds a ControlBindingExpression, which does the reading
 * and writing through a control adapter. Converter and control-property members of the container
 * interfaces return null on get and throw on set.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;
using System.Collections;
using System.Globalization;
using SelleZo.Sequence.Utility.Design;

namespace SelleZo.Sequence.Web.UI
{
    #region ControlBinding

    /// <summary>
    /// Implements both container interfaces, so the same object describes both the source and the
    /// target of the binding.
    /// </summary>
    public sealed class ControlBinding : BindingBase, IBindingTargetContainer, IBindingSourceContainer
    {
        #region Fields

        private SourceBindingItem sourceBinding;
        private TargetBindingItem targetBinding;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlBinding"/> class.
        /// </summary>
        public ControlBinding()
        {
        }

        #endregion

        #region Properties

        #region Target Binding Item

        /// <summary>
        /// IDReferenceProperty lets the designer offer control IDs. The ID is resolved with the
        /// owner's FindControl when the expression is created, and an empty or unknown ID throws
        /// there.
        /// </summary>
        [DefaultValue(""), Category("Data"), IDReferenceProperty]
        public string ControlID
        {
            get { return TargetBinding.ControlID; }
            set { TargetBinding.ControlID = value; }
        }

        /// <summary>
        /// Used as a composite format string when the value is turned into text.
        /// </summary>
        [DefaultValue(""), Category("Data")]
        public string FormatString
        {
            get { return TargetBinding.FormatString; }
            set { TargetBinding.FormatString = value; }
        }

        /// <summary>
        /// Stored on the target item; a null culture lets formatting fall back to the current
        /// culture.
        /// </summary>
        [DefaultValue((CultureInfo)null), Category("Data")]
        public CultureInfo Culture
        {
            get { return TargetBinding.Culture; }
            set { TargetBinding.Culture = value; }
        }

        #endregion

        #region Source Binding Item

        /// <summary>
        /// Required: an empty field makes expression creation throw. It is resolved against the
        /// entity type when one is known, otherwise by name on the data item.
        /// </summary>
        [DefaultValue(""), Category("Data")]
        public string DataField
        {
            get { return SourceBinding.DataField; }
            set { SourceBinding.DataField = value; }
        }

        /// <summary>
        /// Turned into a CLR type only when the field could not be resolved to an entity property.
        /// </summary>
        [DefaultValue(BindingDataType.Empty), Category("Data")]
        public BindingDataType DataType
        {
            get { return SourceBinding.DataType; }
            set { SourceBinding.DataType = value; }
        }

        /// <summary>
        /// An expression evaluated when the binding expression asks for a default value instead of
        /// the data item's value.
        /// </summary>
        [DefaultValue(""), Category("Data")]
        public string DefaultValue
        {
            get { return SourceBinding.DefaultValue; }
            set { SourceBinding.DefaultValue = value; }
        }

        [DefaultValue(false), Category("Data")]
        public bool ConvertEmptyStringToNull
        {
            get { return TargetBinding.ConvertEmptyStringToNull; }
            set
            {
                // The source item is made nullable together with the target setting. The coupling
                // runs only this way: changing Nullable afterwards does not change
                // ConvertEmptyStringToNull.
                TargetBinding.ConvertEmptyStringToNull = value;
                this.Nullable = value;
            }
        }

        /// <summary>
        /// Encoding applies only to non-empty formatted text.
        /// </summary>
        [DefaultValue(false), Category("Data")]
        public bool HtmlEncode
        {
            get { return TargetBinding.HtmlEncode; }
            set { TargetBinding.HtmlEncode = value; }
        }

        #endregion

        /// <summary>
        /// Created on first access, so markup setters and readers never see a null item.
        /// </summary>
        internal SourceBindingItem SourceBinding
        {
            get
            {
                if (sourceBinding == null)
                {
                    sourceBinding = new ControlSourceBindingItem(this);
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
                    targetBinding = new ControlTargetBindingItem(this);
                }

                return targetBinding;
            }
        }

        /// <summary>
        /// Exposes the same lazily created item to the base class, so base-class code and the
        /// public properties share one state.
        /// </summary>
        internal override SourceBindingItemBase SourceBindingItemBase
        {
            get { return SourceBinding; }
        }

        internal override TargetBindingItemBase TargetBindingItemBase
        {
            get { return TargetBinding; }
        }

        internal bool Nullable
        {
            get { return SourceBinding.Nullable; }
            set { SourceBinding.Nullable = value; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// A new expression per manager; its constructor validates ControlID and DataField and
        /// throws when either is unusable.
        /// </summary>
        internal override BindingExpression CreateExpression(BindingExpressionManager manager)
        {
            return new ControlBindingExpression(this, manager);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Exists to supply the control-specific item expression below.
        /// </summary>
        private class ControlSourceBindingItem : SourceBindingItem
        {
            internal ControlSourceBindingItem(BindingBase binding)
                : base(binding)
            {
            }

            internal override SourceBindingItemExpressionBase CreateExpression(BindingExpression bindingExpression)
            {
                return new ControlSourceBindingItemExpression(this, bindingExpression);
            }
        }

        /// <summary>
        /// Values move through the bindable control adapter, so this item expression supports none
        /// of its members and each throws NotSupportedException.
        /// </summary>
        private class ControlSourceBindingItemExpression : SourceBindingItemExpressionBase
        {
            internal ControlSourceBindingItemExpression(SourceBindingItemBase bindingItem, BindingExpression bindingExpression)
                : base(bindingItem, bindingExpression)
            {
            }

            internal override Type Type
            {
                get { throw ThrowUtil.NotSupportedException(); }
            }

            internal override object GetValue(BindingContext context)
            {
                throw ThrowUtil.NotSupportedException();
            }

            internal override void SetValue(IDictionary values, object value, BindingContext context)
            {
                throw ThrowUtil.NotSupportedException();
            }
        }

        private class ControlTargetBindingItem : TargetBindingItem
        {
            internal ControlTargetBindingItem(BindingBase binding)
                : base(binding)
            {
            }

            internal override TargetBindingItemExpressionBase CreateExpression(BindingExpression bindingExpression)
            {
                return null;
            }
        }

        private class ControlTargetBindingItemExpression : TargetBindingItemExpressionBase
        {
            internal ControlTargetBindingItemExpression(TargetBindingItemBase bindingItem, BindingExpression bindingExpression)
                : base(bindingItem, bindingExpression)
            {
            }

            internal override Type Type
            {
                get { throw ThrowUtil.NotSupportedException(); }
            }

            internal override object GetValue(BindingContext context)
            {
                throw ThrowUtil.NotSupportedException();
            }

            internal override void SetValue(object value, BindingContext context)
            {
                throw ThrowUtil.NotSupportedException();
            }
        }

        #endregion

        #region IBindingSourceContainer Members

        /// <summary>
        /// Routes the interface member to the same Nullable that ConvertEmptyStringToNull sets.
        /// </summary>
        bool IBindingSourceContainer.Nullable
        {
            get { return this.Nullable; }
            set { this.Nullable = value; }
        }

        #endregion

        #region IBindingTargetContainer Members

        /// <summary>
        /// Null because the whole control is the target; assigning a property name is rejected.
        /// </summary>
        string IBindingTargetContainer.ControlProperty
        {
            get { return null; }
            set { throw ThrowUtil.NotSupportedException(); }
        }

        object IBindingTargetContainer.Converter
        {
            get { return null; }
            set { throw ThrowUtil.NotSupportedException(); }
        }

        object IBindingTargetContainer.ConverterParameter
        {
            get { return null; }
            set { throw ThrowUtil.NotSupportedException(); }
        }

        #endregion

        #region IBindingSourceContainer Members

        object IBindingSourceContainer.Converter
        {
            get { return null; }
            set { throw ThrowUtil.NotSupportedException(); }
        }

        object IBindingSourceContainer.ConverterParameter
        {
            get { return null; }
            set { throw ThrowUtil.NotSupportedException(); }
        }

        #endregion
    }

    #endregion
}

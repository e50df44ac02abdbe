/*
 * Describes and evaluates one control property on the target side of a binding. TargetBindingItem
 * names the control and property and holds formatting and conversion options.
 * TargetBindingItemExpression finds the control in the owner's naming container, resolves the
 * property through TypeDescriptor, and reads or writes it. Reading can turn empty strings into
 * null and apply a converter. Writing converts, coerces to the property type and, for string
 * properties, formats the value before setting it. The expression also forwards the owner's
 * DataBinding event to its BindingExpression.
 */
namespace SelleZo.Sequence.Web.UI {
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Reflection;
	using System.Web.UI;
	using SelleZo.Sequence.Utility;

	public class TargetBindingItem : TargetBindingItemBase, IBindingTargetContainer {
		private string controlID;
		private string controlProperty;
		private bool convertEmptyStringToNull;
		private string formatString;
		private bool htmlEncode;
		private object converter;
		private object converterParameter;

		public TargetBindingItem() {
		}

		internal TargetBindingItem(BindingItemBase parentBindingItem) :
			base(parentBindingItem) {
		}

		internal TargetBindingItem(BindingBase binding) :
			base(binding) {
		}

		[DefaultValue("")]
		[Category("Data")]
		[IDReferenceProperty]
		public string ControlID {
			get {
				// Null reads back as empty; the expression throws on an empty ID.
				return controlID ?? string.Empty;
			}
			set {
				controlID = value;
			}
		}

		[DefaultValue("")]
		[Category("Data")]
		public string ControlProperty {
			get {
				return controlProperty ?? string.Empty;
			}
			set {
				controlProperty = value;
			}
		}

		[DefaultValue(false)]
		[Category("Data")]
		public bool ConvertEmptyStringToNull {
			get {
				return convertEmptyStringToNull;
			}
			set {
				convertEmptyStringToNull = value;
			}
		}

		[DefaultValue("")]
		[Category("Data")]
		public string FormatString {
			get {
				return formatString ?? string.Empty;
			}
			set {
				formatString = value;
			}
		}

		[DefaultValue(false)]
		[Category("Data")]
		public bool HtmlEncode {
			get {
				return htmlEncode;
			}
			set {
				htmlEncode = value;
			}
		}

		[DefaultValue((string)null)]
		[Category("Data")]
		[TypeConverter(typeof(ValueConverterTypeConverter))]
		public object Converter {
			get {
				return converter;
			}
			set {
				converter = value;
			}
		}

		[DefaultValue((string)null)]
		[Category("Data")]
		[TypeConverter(typeof(ValueConverterTypeConverter))]
		public object ConverterParameter {
			get {
				return converterParameter;
			}
			set {
				converterParameter = value;
			}
		}

		internal override TargetBindingItemExpressionBase CreateExpression(BindingExpression bindingExpression) {
			return new TargetBindingItemExpression(this, bindingExpression);
		}
	}

	public abstract class TargetBindingItemBase : BindingItemBase {
		internal abstract TargetBindingItemExpressionBase CreateExpression(BindingExpression bindingExpression);

		protected TargetBindingItemBase() {
		}

		internal TargetBindingItemBase(BindingItemBase parentBindingItem) :
			base(parentBindingItem) {
		}

		internal TargetBindingItemBase(BindingBase binding) :
			base(binding) {
		}
	}

	public sealed class TargetBindingItemCollection : BindingItemCollection<TargetBindingItemBase> {
		internal TargetBindingItemCollection(MultiTargetBindingItem owner) : base(owner) {
		}
	}

	internal sealed class TargetBindingItemExpression : TargetBindingItemExpressionBase {
		/// <summary>
		/// control and controlProperty are resolved once in the constructor and reused for every
		/// read and write.
		/// </summary>
		private TargetBindingItem bindingItem;
		private Control control;
		private PropertyDescriptor controlProperty;

		internal TargetBindingItemExpression(TargetBindingItem bindingItem, BindingExpression bindingExpression) :
			base(bindingItem, bindingExpression) {
			this.bindingItem = bindingItem;

			// The control is searched in the owner's naming container, so the ID must live in the
			// same container as the binding, such as the same template item.
			Control owner = bindingExpression.Owner.NamingContainer;
			string controlID = this.bindingItem.ControlID;
			if (string.IsNullOrEmpty(controlID)) {
				throw ThrowUtilEx.WebTargetBindingControlIDCanNotBeEmpty(bindingExpression.Owner.ID);
			}
			// A missing control throws at construction rather than on first use.
			control = owner.FindControl(controlID);
			if (control == null) {
				throw ThrowUtilEx.WebTargetBindingControlNotFound(bindingExpression.Owner.ID, controlID);
			}
			string controlProperty = this.bindingItem.ControlProperty;
			// With no property named, the control's default property is used, but a default of ID
			// is rejected as not bindable.
			if (string.IsNullOrEmpty(controlProperty)) {
				this.controlProperty = TypeDescriptor.GetDefaultProperty(control, true);
				if (this.controlProperty != null && this.controlProperty.Name.Equals("ID")) {
					throw ThrowUtilEx.WebTargetBindingControlPropertyNotBindable(bindingExpression.Owner.ID, controlID, controlProperty);
				}
			} else {
				// The property name is matched ignoring case.
				this.controlProperty = TypeDescriptor.GetProperties(control).Find(controlProperty, true);
			}
			// Either path can end with no property, for example a control without a default
			// property, and that throws.
			if (this.controlProperty == null) {
				throw ThrowUtilEx.WebTargetBindingControlPropertyNotFound(bindingExpression.Owner.ID, controlID, controlProperty);
			}

			// Each data-binding pass of the owner notifies the binding expression through
			// OnControlDataBinding.
			bindingExpression.Owner.DataBinding += OnControlDataBinding;
		}

		internal override Type Type {
			get {
				return controlProperty.PropertyType;
			}
		}

		internal override object GetValue(BindingContext context) {
			object value = controlProperty.GetValue(control);
			// Only a zero-length string becomes null, and only when ConvertEmptyStringToNull is
			// set; null passes through unchanged.
			if (value != null && value is string && ((string)value).Length == 0 && bindingItem.ConvertEmptyStringToNull) {
				value = null;
			}
			BindingExpression bindingExpression = BindingExpression;
			IValueConverter converter = ConverterHelper.GetValueConverter(bindingItem.Converter, bindingExpression.Owner);
			if (converter != null) {
				value = converter.ConvertTo(value, bindingExpression.SourceBindingExpression.Type, bindingItem.ConverterParameter, bindingItem.Culture, bindingExpression.Owner);
			}
			return value;
		}

		internal override void SetValue(object value, BindingContext context) {
			// Read-only properties are skipped silently, so a binding can read from them without
			// failing on write.
			if (controlProperty.IsReadOnly) {
				return;
			}
			CultureInfo culture = bindingItem.Culture;
			BindingExpression bindingExpression = BindingExpression;
			IValueConverter converter = ConverterHelper.GetValueConverter(bindingItem.Converter, bindingExpression.Owner);
			if (converter != null) {
				value = converter.ConvertFrom(value, this.Type, bindingItem.ConverterParameter, culture, bindingExpression.Owner);
			}
			// Keeps the converter's output so a failed coercion reports the value that was
			// actually tried.
			object convertedValue = value;
			if (!TypeUtil.TryConvertValue(value, this.Type, culture, out value)) {
				throw ThrowUtilEx.WebTargetBindingCouldNotConvertValueToPropertyType(convertedValue, controlProperty.Name, this.Type);
			}
			// Formatting runs only for string-typed properties and only after coercion, so it
			// works on a value of the final type.
			if (this.Type == typeof(string)) {
				value = BindingManager.FormatValue(value, bindingItem, culture);
			}
			controlProperty.SetValue(control, value);
		}

		private void OnControlDataBinding(object sender, EventArgs e) {
			BindingExpression.HandleControlDataBinding(this);
		}
	}
}

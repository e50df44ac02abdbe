/*
 * Describes and evaluates one data field on the source side of a binding. SourceBindingItem holds
 * the field name, declared data type, nullability, default value and a converter.
 * SourceBindingItemBase is the common base for single and multi-source items, and
 * SourceBindingItemCollection holds the children of a MultiSourceBindingItem.
 * SourceBindingItemExpression resolves the field once when constructed, against the
 * BindingManager's EntityType when there is one. It then reads through
 * BindingManager.GetBindingValue and writes converted values into an update dictionary.
 */
namespace SelleZo.Sequence.Web.UI {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Web.UI;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Utility;

	public class SourceBindingItem : SourceBindingItemBase, IBindingSourceContainer {
		private string dataField;
		private BindingDataType dataType;
		private bool nullable;
		private string defaultValue;
		private object converter;
		private object converterParameter;

		public SourceBindingItem() {
		}

		internal SourceBindingItem(BindingItemBase parentBindingItem) :
			base(parentBindingItem) {
		}

		internal SourceBindingItem(BindingBase binding) :
			base(binding) {
		}

		[DefaultValue("")]
		[Category("Data")]
		public string DataField {
			get {
				// A null field is reported as empty, so the getter never returns null; the
				// expression rejects an empty field.
				return dataField ?? string.Empty;
			}
			set {
				dataField = value;
			}
		}

		[DefaultValue(BindingDataType.Empty)]
		[Category("Data")]
		public BindingDataType DataType {
			get {
				return dataType;
			}
			set {
				dataType = value;
			}
		}

		[Category("Data")]
		public bool Nullable {
			get {
				return nullable;
			}
			set {
				nullable = value;
			}
		}

		[DefaultValue("")]
		[Category("Data")]
		public string DefaultValue {
			get {
				// Like DataField, null reads back as empty.
				return defaultValue ?? string.Empty;
			}
			set {
				defaultValue = value;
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

		internal override SourceBindingItemExpressionBase CreateExpression(BindingExpression bindingExpression) {
			return new SourceBindingItemExpression(this, bindingExpression);
		}
	}

	public abstract class SourceBindingItemBase : BindingItemBase {
		internal abstract SourceBindingItemExpressionBase CreateExpression(BindingExpression bindingExpression);

		protected SourceBindingItemBase() {
		}

		internal SourceBindingItemBase(BindingItemBase parentBindingItem) :
			base(parentBindingItem) {
		}

		internal SourceBindingItemBase(BindingBase binding) :
			base(binding) {
		}
	}

	public sealed class SourceBindingItemCollection : BindingItemCollection<SourceBindingItemBase> {
		internal SourceBindingItemCollection(MultiSourceBindingItem owner) :
			base(owner) {
		}
	}

	/// <summary>
	/// entityProperty is the member found by name, effectiveEntityProperty is what
	/// BindingManager.GetEffectiveEntityProperty maps it to, and dataType is the CLR type used for
	/// conversion.
	/// </summary>
	internal sealed class SourceBindingItemExpression : SourceBindingItemExpressionBase {
		private SourceBindingItem bindingItem;
		private EntityProperty entityProperty;
		private EntityProperty effectiveEntityProperty;
		private Type dataType;

		internal SourceBindingItemExpression(SourceBindingItem bindingItem, BindingExpression bindingExpression) :
			base(bindingItem, bindingExpression) {
			this.bindingItem = bindingItem;

			string dataField = bindingItem.DataField;
			// An empty field name throws at construction, naming the owner's ID, so a bad binding
			// fails before any value moves.
			if (string.IsNullOrEmpty(dataField)) {
				throw ThrowUtilEx.WebSourceBindingDataFieldCanNotBeEmpty(bindingExpression.Owner.ID);
			}
			if (bindingExpression.BindingManager != null) {
				// With entity metadata, the field must name a member of the entity type or
				// construction throws; the effective property's CLR type then overrides the
				// declared DataType.
				EntityType entityType = bindingExpression.BindingManager.EntityType;
				if (entityType != null) {
					entityProperty = entityType.GetMember(dataField);
					if (entityProperty == null) {
						throw ThrowUtilEx.WebSourceBindingDataFieldNotFound(bindingExpression.Owner.ID, dataField);
					}
					effectiveEntityProperty = BindingManager.GetEffectiveEntityProperty(entityProperty);
					dataType = effectiveEntityProperty.ClrType;
				}
			}
			// Without entity metadata the type comes from the item's declared settings through
			// BindingDataTypeConverter.
			if (effectiveEntityProperty == null) {
				dataType = BindingDataTypeConverter.GetType(bindingItem);
			}
		}

		internal override Type Type {
			get {
				return dataType;
			}
		}

		internal override object GetValue(BindingContext context) {
			object value = null;
			// The entity path passes the resolved property; the fallback passes the field name and
			// type. Both supply DefaultValue, and the result is then converted toward the target
			// expression's type if a converter is set.
			if (effectiveEntityProperty != null) {
				value = BindingManager.GetBindingValue(BindingExpression.Owner, effectiveEntityProperty, bindingItem.DefaultValue, context).Value;
			} else {
				value = BindingManager.GetBindingValue(BindingExpression.Owner, bindingItem.DataField, dataType, bindingItem.DefaultValue, context).Value;
			}
			BindingExpression bindingExpression = BindingExpression;
			IValueConverter converter = ConverterHelper.GetValueConverter(bindingItem.Converter, bindingExpression.Owner);
			if (converter != null) {
				value = converter.ConvertTo(value, bindingExpression.TargetBindingExpression.Type, bindingItem.ConverterParameter, bindingItem.Culture, bindingExpression.Owner);
			}
			return value;
		}

		internal override void SetValue(IDictionary values, object value, BindingContext context) {
			if (entityProperty != null) {
				// Associations and non-updatable members are skipped silently, so they never
				// appear in the values dictionary; this check runs only when an entity member was
				// found.
				if (entityProperty.IsAssociation || !entityProperty.IsUpdatable) {
					return;
				}
			}
			BindingExpression bindingExpression = BindingExpression;
			IValueConverter converter = ConverterHelper.GetValueConverter(bindingItem.Converter, bindingExpression.Owner);
			if (converter != null) {
				value = converter.ConvertFrom(value, this.Type, bindingItem.ConverterParameter, bindingItem.Culture, bindingExpression.Owner);
			}
			// The converter runs first, then the result is coerced to the field type; the
			// converter's output is kept so a failed coercion can report the value that was
			// actually tried.
			object convertedValue = value;
			if (!TypeUtil.TryConvertValue(value, this.Type, bindingItem.Culture, out value)) {
				throw ThrowUtilEx.WebSourceBindingCouldNotConvertValueToDataFieldType(convertedValue, bindingItem.DataField, this.Type);
			}
			// The dictionary key is the effective property's name, which can differ from the
			// DataField the user wrote.
			if (effectiveEntityProperty != null) {
				values[effectiveEntityProperty.Name] = value;
			} else {
				values[bindingItem.DataField] = value;
			}
		}
	}
}

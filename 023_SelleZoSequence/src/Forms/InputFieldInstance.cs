using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Security.Permissions;
using SelleZo.Sequence.Collections;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents an instance of input field within <see cref="FormInstance"/>
	/// </summary>
	[Serializable]
	public class InputFieldInstance
	{
		/// <summary>
		/// Only the field name is stored; Field resolves the definition through the owner on each
		/// access, so an instance needs SetOwner before Field, Load, Save, Validate or
		/// SetDefaultValues are used.
		/// </summary>
		private string name;
		[NonSerialized]
		private FormInstanceRow owner;
		private object value;
		private bool isModified;

		/// <summary>
		/// Creates a new input field instance for the specified field.
		/// </summary>
		/// <param name="field">An input field.</param>
		public InputFieldInstance(FormField field)
		{
			this.name = field.Name;
		}

		/// <summary>
		/// Gets the name of input field instance.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// Gets the source field of input field instance.
		/// </summary>
		public FormField Field
		{
			// Throws if the owner has not been set.
			get { return this.owner.GetField(this.name); }
		}

		/// <summary>
		/// Gets the row owning input field instance.
		/// </summary>
		protected FormInstanceRow Owner
		{
			get { return this.owner; }
		}

		/// <summary>
		/// Gets a value indicating whether the input field instance has a non-null value.
		/// </summary>
		public virtual bool HasValue
		{
			get { return this.value != null; }
		}

		/// <summary>
		/// Gets or sets the value of input field instance.
		/// </summary>
		public virtual object Value
		{
			get { return this.value; }
			// Any assignment marks the instance modified, even setting the same value again or
			// setting it during Load or SetDefaultValues.
			set
			{
				this.value = value;
				this.isModified = true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether input field instance has been modified.
		/// </summary>
		public virtual bool IsModified
		{
			get { return this.isModified; }
		}


		internal void LoadInternal(IDictionary<string, object> items)
		{
			this.Load(items);
		}

		/// <summary>
		/// With modifiedOnly true, an instance that was never assigned writes nothing, so the
		/// existing column value in items stays as it is.
		/// </summary>
		internal void SaveInternal(IDictionary<string, object> items, bool modifiedOnly)
		{
			if (!modifiedOnly || this.IsModified)
			{
				this.Save(items);
			}
		}

		internal void ValidateInternal(FormInstanceValidationErrorCollection errors)
		{
			this.Validate(errors);
		}

		internal void SetDefaultValuesInternal(IFormDefaultValueProvider provider)
		{
			this.SetDefaultValues(provider);
		}

		/// <summary>
		/// Nothing in this class calls this; IsModified stays true once Value has been set until a
		/// caller resets it.
		/// </summary>
		protected virtual void ResetModified()
		{
			this.isModified = false;
		}

		/// <summary>
		/// A column missing from items leaves the current value untouched. Null is always allowed
		/// on load, whatever the column's nullability.
		/// </summary>
		protected virtual void Load(IDictionary<string, object> items)
		{
			InputField field = this.Field as InputField;
			if (field != null)
			{
				object itemValue;
				if (items.TryGetValue(field.DbFieldName, out itemValue))
				{
					// Goes through the Value setter, so a loaded field counts as modified.
					this.Value = GetValue(itemValue, field.DbFieldType, true, field.ConvertEmptyStringToNull, this.Owner.Culture);
				}
			}
		}

		protected virtual void Save(IDictionary<string, object> items)
		{
			InputField field = this.Field as InputField;
			if (field != null)
			{
				// Reads the field directly rather than through the virtual Value property, so a
				// subclass override of Value does not affect what is saved.
				items[field.DbFieldName] = GetValue(this.value, field.DbFieldType, field.DbFieldIsNullable, field.ConvertEmptyStringToNull, this.owner.Culture);
			}
		}

		/// <summary>
		/// Only runs when the definition has a default value; the provider resolves the expression
		/// and the result is converted like a loaded value.
		/// </summary>
		protected virtual void SetDefaultValues(IFormDefaultValueProvider provider)
		{
			InputField field = this.Field as InputField;
			if (field != null && field.DefaultValue != null)
			{
				this.Value = GetValue(provider.GetValue(field.DefaultValue), field.DbFieldType, true, field.ConvertEmptyStringToNull, this.Owner.Culture);
			}
		}

		/// <summary>
		/// Every failing rule adds its own error; a field with no rules, or one that is not an
		/// InputField, adds none.
		/// </summary>
		protected virtual void Validate(FormInstanceValidationErrorCollection errors)
		{
			InputField input = this.Field as InputField;
			if (input != null)
			{
				object value = this.Value;
				foreach (FormFieldValidationRule rule in input.ValidationRules)
				{
					if (!rule.Validate(value))
					{
						errors.Add(new FormInstanceValidationError(this, rule));
					}
				}
			}
		}

		internal void SetOwner(FormInstanceRow owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Strings and null are parsed into the column's CLR type. Other values pass through
		/// unchanged if they already match, otherwise Convert.ChangeType converts them in the given
		/// culture. For example, the int 1 becomes true for a Boolean column.
		/// </summary>
		internal static object GetValue(object value, DbType dbType, bool allowNull, bool convertEmptyStringToNull, CultureInfo cultureInfo)
		{
			Type type = DbTypeConvertor.ToType(dbType, allowNull);

			if (value is string || value == null)
			{
				string text = value as string;
					
				if (type == typeof(string))
				{
					// An empty string becomes null only when null is allowed and the field asks
					// for it. Otherwise the empty string is kept as it is.
					if (text != null && allowNull && convertEmptyStringToNull && text.Length == 0)
					{
						return null;
					}

					return text;
				}

				return ConvertType(text, type, cultureInfo);
			}

			// Checked only for non-string input; a string or null bound for this type goes through
			// ConvertType.
			if (type == typeof(DBNull))
			{
				return DBNull.Value;
			}

			if (value != null && !type.IsInstanceOfType(value))
			{
				value = Convert.ChangeType(value, type, cultureInfo);
			}

			return value;
		}

		/// <summary>
		/// A null or empty text gives the type's default value. For a non-nullable Int32 that is 0,
		/// not null.
		/// </summary>
		private static object ConvertType(string text, Type type, CultureInfo cultureInfo)
		{
			if (String.IsNullOrEmpty(text))
			{
				return TypeUtil.GetDefaultValue(type);
			}

			// Nullable types are parsed through their underlying type. For example, "12" for int?
			// is parsed as Int32.
			Type conversionType = type;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				conversionType = type.GetGenericArguments()[0];
			}

			// Binary columns are expected as base64 text; text that is not valid base64 throws a
			// FormatException.
			if (conversionType == typeof(byte[]))
			{
				return Convert.FromBase64String(text);
			}

			TypeConverter converter = TypeDescriptor.GetConverter(conversionType);
			if (converter != null)
			{
				// The culture decides the format for parsing; "1,5" is read as 1.5 under a culture
				// whose decimal separator is a comma.
				return converter.ConvertFromString(null, cultureInfo, text);
			}

			throw ThrowUtil.InputFieldInstanceCannotConvertType(typeof(string), type);
		}
	}
}

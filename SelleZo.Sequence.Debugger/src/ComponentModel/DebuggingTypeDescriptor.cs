using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// What the debugger's properties window shows of an element of a paused run: read-only
	/// properties by category, each read as text when the window shows it. A property whose
	/// reading fails shows the error's message.
	/// </summary>
	public class DebuggingTypeDescriptor : CustomTypeDescriptor
	{
		readonly PropertyDescriptorCollection properties = new PropertyDescriptorCollection(null);

		/// <summary>
		/// Adds a property; its name in the window is made of the category and the name, so that
		/// two categories can show a property of one name.
		/// </summary>
		public void Add(string category, string name, Func<object> value)
		{
			Add(category, name, name, value);
		}

		void Add(string category, string name, string displayName, Func<object> value)
		{
			this.properties.Add(new DebuggingPropertyDescriptor(category, name, displayName, value));
		}

		/// <summary>
		/// Adds the browsable properties of a workflow element, as its type describes them.
		/// </summary>
		public void AddProperties(string category, object element)
		{
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(element).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable))
			{
				PropertyDescriptor read = property;
				Add(category, property.Name, property.DisplayName, () => read.GetValue(element));
			}
		}

		/// <summary>
		/// Adds the public values of a run's object (an instance of a workflow or of an activity):
		/// its properties of a simple type or that name a user.
		/// </summary>
		public void AddValues(string category, object instance)
		{
			foreach (PropertyInfo property in instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.GetIndexParameters().Length == 0 && IsValue(p.PropertyType)).OrderBy(p => p.MetadataToken))
			{
				PropertyInfo read = property;
				Add(category, property.Name, () => read.GetValue(instance, null));
			}
		}

		static bool IsValue(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
				|| type == typeof(Guid) || type == typeof(TimeSpan) || type == typeof(IUserInfo);
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			return this.properties;
		}

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return this.properties;
		}

		public override object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		/// <summary>
		/// The text of a value: a user by display name, a collection by its items' texts.
		/// </summary>
		internal static string Text(object value)
		{
			if (value == null)
			{
				return string.Empty;
			}

			IUserInfo user = value as IUserInfo;
			if (user != null)
			{
				return user.DisplayName;
			}

			IEnumerable items = value as IEnumerable;
			if (items != null && !(value is string))
			{
				return string.Join(", ", items.Cast<object>().Select(Text));
			}

			return Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// A read-only property of text.
		/// </summary>
		sealed class DebuggingPropertyDescriptor : PropertyDescriptor
		{
			readonly Func<object> value;

			public DebuggingPropertyDescriptor(string category, string name, string displayName, Func<object> value)
				: base(new string((category + name).Where(char.IsLetterOrDigit).ToArray()), new Attribute[] { new CategoryAttribute(category), new DisplayNameAttribute(displayName) })
			{
				this.value = value;
			}

			public override Type ComponentType
			{
				get { return typeof(DebuggingTypeDescriptor); }
			}

			public override bool IsReadOnly
			{
				get { return true; }
			}

			public override Type PropertyType
			{
				get { return typeof(string); }
			}

			public override object GetValue(object component)
			{
				try
				{
					return Text(this.value());
				}
				catch (Exception ex)
				{
					Exception error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
					return "{" + error.Message + "}";
				}
			}

			public override bool CanResetValue(object component)
			{
				return false;
			}

			public override void ResetValue(object component)
			{
			}

			public override void SetValue(object component, object value)
			{
				throw new NotSupportedException();
			}

			public override bool ShouldSerializeValue(object component)
			{
				return false;
			}
		}
	}
}

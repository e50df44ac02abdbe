using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Flowtime.Services.Utility
{
	/// <summary>
	/// Reads a row's field through its property descriptors.
	/// </summary>
	public static class ComponentModelUtil
	{
		/// <summary>
		/// The field's value; null when the row has no such field.
		/// </summary>
		public static object GetValue(ICustomTypeDescriptor record, string name)
		{
			if (record == null || String.IsNullOrEmpty(name))
				return null;

			var property = record.GetProperties().Find(name, true);
			return property == null ? null : property.GetValue(record.GetPropertyOwner(property) ?? record);
		}

		/// <summary>
		/// The field's value as T; default(T) when the row has no such field or it is null.
		/// </summary>
		public static T GetValue<T>(ICustomTypeDescriptor record, string name)
		{
			var value = GetValue(record, name);
			if (value == null || Convert.IsDBNull(value))
				return default(T);
			if (value is T)
				return (T)value;

			var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (type == typeof(Guid))
				return (T)(object)new Guid(value.ToString());
			return (T)Convert.ChangeType(value, type);
		}
	}

	/// <summary>
	/// The messages of this assembly.
	/// </summary>
	internal static class Rs
	{
		internal const string CannotBeNull = "{0} cannot be null.";
		internal const string CannotBeEmpty = "{0} cannot be empty.";
		internal const string TypeMustInheritance = "The type {0} must inherit from {1}.";
		internal const string TypeMustImplement = "The type {0} must implement {1}.";
		internal const string ExErrorCastObject = "The value could not be read as {0}.";
	}
}

/*
 * Exposes a record's stored values as read-only properties through CustomTypeDescriptor, so
 * binding based on TypeDescriptor reads each field through the record's indexer. GetProperties
 * builds a new FieldDescriptor for every entry on each call, typing it from the value held at that
 * moment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// A record describes its fields as properties, so that lists and grids bind to it and read
	/// its values by field name.
	/// </summary>
	public partial class ObjectDataRecord : CustomTypeDescriptor
	{
		public override PropertyDescriptorCollection GetProperties()
		{
			return new PropertyDescriptorCollection(values.Select(v => (PropertyDescriptor)new FieldDescriptor(v.Key, v.Value)).ToArray());
		}

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// The attribute filter is ignored; every field is always returned.
			return GetProperties();
		}

		public override object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		private sealed class FieldDescriptor : PropertyDescriptor
		{
			private readonly Type type;

			public FieldDescriptor(string name, object value)
				: base(name, null)
			{
				// The type is taken from the value at creation: 5 gives Int32, while null or
				// DBNull gives object. A later change of value does not retype an existing
				// descriptor.
				type = value == null || Convert.IsDBNull(value) ? typeof(object) : value.GetType();
			}

			public override Type ComponentType { get { return typeof(ObjectDataRecord); } }

			public override bool IsReadOnly { get { return true; } }

			public override Type PropertyType { get { return type; } }

			public override bool CanResetValue(object component) { return false; }

			public override object GetValue(object component)
			{
				// Reads through the indexer on every call, so a value changed after the descriptor
				// was built is still seen.
				return ((ObjectDataRecord)component)[Name];
			}

			public override void ResetValue(object component) { throw new NotSupportedException(); }

			public override void SetValue(object component, object value) { throw new NotSupportedException(); }

			public override bool ShouldSerializeValue(object component) { return false; }
		}
	}
}

/*
 * Wraps an existing property descriptor under a new attribute set. Type queries and value
 * operations are passed to the wrapped descriptor. Read-only status follows a ReadOnlyAttribute
 * when one is present.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.ComponentModel
{
	class DefaultPropertyDescriptor : PropertyDescriptor
	{
		PropertyDescriptor owner;

		internal DefaultPropertyDescriptor(PropertyDescriptor owner, params Attribute[] attributes)
			: base(owner, attributes)
		{
			this.owner = owner;
		}

		public override bool DesignTimeOnly
		{
			get
			{
				return owner.DesignTimeOnly;
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				// The base constructor merges the wrapped descriptor's attributes with those
				// passed in. A ReadOnlyAttribute found there decides first, so ReadOnly(true) can
				// lock a writable property.
				var attribute = Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				if (attribute != null)
				{
					return attribute.IsReadOnly;
				}
				return owner.IsReadOnly;
			}
		}

		public override Type ComponentType
		{
			get
			{
				return owner.ComponentType;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return owner.PropertyType;
			}
		}

		public override object GetValue(object component)
		{
			return owner.GetValue(component);
		}

		public override bool CanResetValue(object component)
		{
			return owner.CanResetValue(component);
		}

		public override void ResetValue(object component)
		{
			owner.ResetValue(component);
		}

		public override void SetValue(object component, object value)
		{
			owner.SetValue(component, value);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return owner.ShouldSerializeValue(component);
		}
	}
}

/*
 * Wraps an existing property descriptor to add or replace attributes while leaving value handling
 * to the wrapped one. The base constructor merges the owner's attributes with the extra ones, the
 * extra ones winning by type, and every value, type and reset call is forwarded to owner
 * unchanged.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace SelleZo.Sequence.SAPConnector.ComponentModel
{
	internal class DefaultPropertyDescriptor : PropertyDescriptor
	{
		PropertyDescriptor owner;

		internal DefaultPropertyDescriptor(PropertyDescriptor owner, params Attribute[] attributes)
			: base(owner, attributes)
		{
			this.owner = owner;
		}

		public override bool DesignTimeOnly
		{
			get { return owner.DesignTimeOnly; }
		}

		public override bool IsReadOnly
		{
			get
			{
				// Attributes is the merged set, so a ReadOnlyAttribute passed in overrides the
				// owner's; without one, the owner's own IsReadOnly decides.
				ReadOnlyAttribute readOnlyAttribute = Attributes.OfType<ReadOnlyAttribute>()
					.FirstOrDefault();

				if (readOnlyAttribute != null)
					return readOnlyAttribute.IsReadOnly;

				return owner.IsReadOnly;
			}
		}

		public override Type ComponentType
		{
			get { return owner.ComponentType; }
		}

		public override Type PropertyType
		{
			get { return owner.PropertyType; }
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

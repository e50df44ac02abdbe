/*
 * Forwards the value operations of another property descriptor from a TypeTypeBinding to that
 * binding's TypeBuilder. The component must be a TypeTypeBinding, and reads, writes, resets and
 * serialization checks all run against its builder.
 */
using SelleZo.Sequence.Security;
using System;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Dynamic.ComponentModel;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
	class TypeBuilderBindingPropertyDescriptor : PropertyDescriptor
	{
		private PropertyDescriptor owner;

		internal TypeBuilderBindingPropertyDescriptor(PropertyDescriptor owner)
			: base(owner, new Attribute[0])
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
				// A ReadOnlyAttribute among the copied attributes decides; without one, the
				// owner's own setting applies.
				var att = this.Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				if (att != null)
					return att.IsReadOnly;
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
			// Any other component type makes the cast throw.
			var binding = (TypeTypeBinding)component;
			return owner.GetValue(binding.TypeBuilder);
		}

		public override bool CanResetValue(object component)
		{
			var binding = (TypeTypeBinding)component;
			return owner.CanResetValue(binding.TypeBuilder);
		}

		public override void ResetValue(object component)
		{
			var binding = (TypeTypeBinding)component;
			owner.ResetValue(binding.TypeBuilder);
		}

		public override void SetValue(object component, object value)
		{
			var binding = (TypeTypeBinding)component;
			owner.SetValue(binding.TypeBuilder, value);
		}

		public override bool ShouldSerializeValue(object component)
		{
			var binding = (TypeTypeBinding)component;
			return owner.ShouldSerializeValue(binding.TypeBuilder);
		}
	}
}

/*
 * Exposes a custom member binding as a design-time property on a TypeTypeBinding. The property is
 * typed by the binding's type and holds its value as text in the binding's TypeBinding. It cannot
 * be reset and never asks to be serialized.
 */
using SelleZo.Sequence.Security;
using System;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
	class MethodBindingEditorExtensionBindingPropertyDescriptor : PropertyDescriptor
	{
		private CustomMemberBinding binding;

		/// <summary>
		/// The property takes the binding's name.
		/// </summary>
		internal MethodBindingEditorExtensionBindingPropertyDescriptor(CustomMemberBinding binding, Attribute[] attributes)
			: base(binding.Name, attributes)
		{
			this.binding = binding;
		}

		public override bool DesignTimeOnly
		{
			get { return true; }
		}

		/// <summary>
		/// The property is read-only only when the attribute list carries a ReadOnlyAttribute
		/// saying so.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				var att = this.Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				return (att != null) && att.IsReadOnly;
			}
		}

		public override Type ComponentType
		{
			get { return typeof(TypeTypeBinding); }
		}

		public override Type PropertyType
		{
			get { return binding.Type; }
		}


		public override object GetValue(object component)
		{
			// Returns the stored text as is, without converting it to PropertyType.
			return binding.TypeBinding.Value;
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
			// Values that are not strings are stored as their invariant text.
			binding.TypeBinding.Value = value as string ?? (value == null ? null : this.Converter.ConvertToInvariantString(value));
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}

/*
 * Wraps a property or field as a design-time property descriptor. Reads and writes go to the
 * member through TypeUtil. A MethodBindingTypeDescriptor passed as the component is replaced by
 * its Editor, so the grid can hand in the descriptor wrapper and still reach the underlying
 * object.
 */
using SelleZo.Sequence.Utility;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
	public class MethodBindingEditorPropertyDescriptor : PropertyDescriptor
	{
		private MemberInfo member;

		/// <summary>
		/// The descriptor takes the member's name; the caller supplies the attributes.
		/// </summary>
		internal MethodBindingEditorPropertyDescriptor(MemberInfo member, Attribute[] attributes)
			: base(member.Name, attributes)
		{
			this.member = member;
		}

		public override bool DesignTimeOnly
		{
			get { return true; }
		}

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
			get { return member.DeclaringType; }
		}

		public override Type PropertyType
		{
			// The type is the member's property or field type.
			get { return TypeUtil.GetPropertyOrFieldType(member); }
		}


		public override object GetValue(object component)
		{
			if (component is MethodBindingTypeDescriptor)
				return TypeUtil.GetPropertyOrFieldValue(member, ((MethodBindingTypeDescriptor)component).Editor);
			return TypeUtil.GetPropertyOrFieldValue(member, component);
		}

		/// <summary>
		/// Reset is not supported, and the value is never marked for serialization.
		/// </summary>
		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
			if (component is MethodBindingTypeDescriptor)
				TypeUtil.SetPropertyOrFieldValue(member, ((MethodBindingTypeDescriptor)component).Editor, value);
			else
				TypeUtil.SetPropertyOrFieldValue(member, component, value);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}

/*
 * Presents a member binding as an editable property whose value is kept as invariant text in the
 * binding's TypeBinding. The descriptor's type converter turns that text into a typed value on
 * read and back into text on write.
 */
using SelleZo.Sequence.Utility;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
	public class MethodBindingEditorBindingPropertyDescriptor : MethodBindingEditorPropertyDescriptor
	{
		private MemberBinding binding;

		public MethodBindingEditorBindingPropertyDescriptor(MemberBinding binding, Attribute[] attributes)
			: base(binding.MemberInfo, attributes)
		{
			this.binding = binding;
		}

		/// <summary>
		/// The property is read-only only when a ReadOnlyAttribute says so.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				var att = this.Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				return (att != null) && att.IsReadOnly;
			}
		}

		internal MemberBinding Binding
		{
			get
			{
				return binding;
			}
		}

		public override object GetValue(object component)
		{
			TypeBinding tb = binding.TypeBinding;
			// Returns null when there is no type binding, its text is empty, or the converter
			// cannot read strings.
			if (tb != null && !string.IsNullOrEmpty(tb.Value) && Converter.CanConvertFrom(typeof(string)))
			{
				return Converter.ConvertFromInvariantString(tb.Value);
			}
			return null;
		}

		public override void SetValue(object component, object value)
		{
			TypeBinding tb = binding.TypeBinding;
			if (tb != null)
			{
				if (value == null)
				{
					tb.Value = null;
				}
				else if (value is string)
				{
					tb.Value = (string)value;
				}
				else
				{
					// Any other value is stored only if the converter can write it as a string;
					// otherwise the binding keeps its old text.
					var tc = Converter;
					if (tc.CanConvertTo(typeof(string)))
					{
						tb.Value = tc.ConvertToInvariantString(value);
					}
				}
			}
		}
	}
}

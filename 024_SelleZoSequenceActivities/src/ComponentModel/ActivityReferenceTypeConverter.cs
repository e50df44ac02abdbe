using System;
using System.ComponentModel;
using System.Globalization;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Shows an activity reference as the name of the activity it points at, and turns a name (or
	/// an activity id) of an activity of the edited activity's workflow back into a reference.
	/// </summary>
	internal sealed class ActivityReferenceTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var text = value as string;
			if (text == null)
				return base.ConvertFrom(context, culture, value);

			if (text.Length == 0)
				return null;

			Guid id;
			if (Guid.TryParse(text, out id))
				return new ActivityReference(id);

			var owner = context != null ? context.Instance as Activity : null;
			var target = owner != null && owner.Workflow != null ? owner.Workflow.GetActivityByName(text) : null;
			if (target == null)
				throw new FormatException(text);

			return new ActivityReference(target.Id);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			var reference = value as ActivityReference;
			if (destinationType == typeof(string) && reference != null)
			{
				var target = reference.Activity;
				return target != null ? target.Name : reference.ToId.ToString();
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}

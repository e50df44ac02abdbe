using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace SelleZo.Sequence.BuiltInCommands.Commands
{
	/// <summary>
	/// Shows the variables input of <see cref="SetVariableCommand.SetVariable"/> in the designer as
	/// text: each assignment as "Key = Value", separated by "; ".
	/// </summary>
	public sealed class SetVariableCommandWebUITypeConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			var assignments = value as IEnumerable<SetVariableCommand.WorkflowVariableAssignment>;
			if (destinationType == typeof(string) && assignments != null)
			{
				return string.Join("; ", assignments.Select(a => a.Key + " = " + Convert.ToString(a.Value, culture)));
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}

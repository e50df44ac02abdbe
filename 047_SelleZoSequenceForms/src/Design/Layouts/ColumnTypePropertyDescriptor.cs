/*
 * Presents a column's control-group class as a "Column Type" enum property. A single shared
 * instance matches sqf-control-group-h or sqf-control-group-v. ConvertValue maps the matched class
 * to ControlGroupHorizontal, ControlGroupVertical or Default, and ConvertValueBack maps the enum
 * back to the class name, with null for Default.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System;
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using SelleZo.Sequence.ComponentModel;

    internal class ColumnTypePropertyDescriptor : ClassPropertyDescriptor
    {
        private static ColumnTypePropertyDescriptor instance = new ColumnTypePropertyDescriptor();

        private ColumnTypePropertyDescriptor()
            : base("ColumnType", new Regex[] { CompiledLayoutRegex.ControlGroupRegex }, new Attribute[] { new DisplayNameAttribute("Column Type"), BasicUIBrowsableAttribute.Yes, RefreshPropertiesAttribute.Repaint, CategoryAttribute.Appearance })
        {
        }

        public override Type PropertyType
        {
            get
            {
                return typeof(ColumnType);
            }
        }

        internal static ColumnTypePropertyDescriptor Instance
        {
            get
            {
                return instance;
            }
        }

        protected override object ConvertValue(object component, Match match)
        {
            // The base result is cast to string. Anything other than the two exact class names,
            // including null when nothing matched, maps to Default.
            string clazz = (string)base.ConvertValue(component, match);
            if (clazz == "sqf-control-group-h")
            {
                return ColumnType.ControlGroupHorizontal;
            }
            else if (clazz == "sqf-control-group-v")
            {
                return ColumnType.ControlGroupVertical;
            }
            else
            {
                return ColumnType.Default;
            }
        }

        protected override string ConvertValueBack(object component, object value)
        {
            // Unboxing requires a boxed ColumnType; a null value makes the cast throw.
            ColumnType columnType = (ColumnType)value;
            if (columnType == ColumnType.ControlGroupHorizontal)
            {
                return "sqf-control-group-h";
            }
            else if (columnType == ColumnType.ControlGroupVertical)
            {
                return "sqf-control-group-v";
            }
            else
            {
                // Default returns null, meaning no control-group class is written.
                return null;
            }
        }
    }
}

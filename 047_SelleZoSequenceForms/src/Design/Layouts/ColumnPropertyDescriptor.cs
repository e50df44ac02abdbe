/*
 * Exposes each screen size's column span as a byte property, XsSpan through XlSpan, that reads and
 * writes one sqf-col-{screen}-{n} class token. The five descriptors are built once in a static
 * list, each with its screen's pattern and class format, and FillProperties copies them into a
 * property dictionary by name. ConvertValue turns a matched token into a byte. ConvertValueBack
 * turns an edited value into a token and rejects numbers outside 1-12.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using SelleZo.Sequence.ComponentModel;

    internal sealed class ColumnPropertyDescriptor : ClassPropertyDescriptor
    {
        /// <summary>
        /// Built when the type is first used and shared by every element; FillProperties inserts
        /// these same instances each time.
        /// </summary>
        private static List<ColumnPropertyDescriptor> properties = CreateProperties();
        private string classFormat;

        private ColumnPropertyDescriptor(string name, Regex pattern, string classFormat, Attribute[] attributes)
            : base(name, pattern, attributes)
        {
            this.classFormat = classFormat;
        }

        /// <summary>
        /// The grid edits the span as a byte, so string input arrives in ConvertValueBack as text
        /// or as a byte, depending on the grid's conversion.
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                return typeof(byte);
            }
        }

        protected override object ConvertValue(object component, Match match)
        {
            if (match != null)
            {               
                // Returns null when there is no match or the "value" group does not parse as a
                // byte, so the property shows as blank.
                Group group = match.Groups["value"];
                if (group != null && group.Success)
                {
                    byte result;
                    if (byte.TryParse(group.Value, out result))
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        protected override string ConvertValueBack(object component, object value)
        {
            // A whitespace-only string becomes null, so blank input takes the null return at the
            // end instead of failing the range check.
            if (value != null && value is string && ((string)value).Trim().Length == 0)
            {
                string stringValue = (string)value;
                stringValue = stringValue.Trim();
                value = stringValue.Length == 0 ? null : stringValue;
            }
            if (value != null)
            {
                byte result = 0;
                if (value is byte)
                {
                    result = ((byte)value);

                }
                else if (value is string)
                {
                    // TryParse leaves result at 0 for text such as "abc", and 0 then fails the
                    // range check below.
                    byte.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
                }
                // Values of any type other than byte or string also leave result at 0 and are
                // rejected. For example, 13 throws, while 6 passes.
                if (result <= 0 || result > 12)
                {
                    throw new InvalidOperationException("The value must be either blank or a number in the range of 1-12.");
                }
                // For the Md descriptor, a value of 6 becomes "sqf-col-md-6".
                return string.Format(CultureInfo.InvariantCulture, classFormat, result);
            }
            return null;
        }

        /// <summary>
        /// Entries with the same names already in the dictionary are replaced.
        /// </summary>
        internal static void FillProperties(IDictionary properties)
        {
            foreach (ColumnPropertyDescriptor property in ColumnPropertyDescriptor.properties)
            {
                properties[property.Name] = property;
            }
        }

        private static List<ColumnPropertyDescriptor> CreateProperties()
        {
            List<ColumnPropertyDescriptor> properties = new List<ColumnPropertyDescriptor>();
            CreateProperties(properties, "Xs", "xs");
            CreateProperties(properties, "Sm", "sm");
            CreateProperties(properties, "Md", "md");
            CreateProperties(properties, "Lg", "lg");
            CreateProperties(properties, "Xl", "xl");
            return properties;
        }

        private static void CreateProperties(List<ColumnPropertyDescriptor> properties, string propertyPrefix, string screen)
        {
            // For the "Md" prefix this gives a property named "MdSpan", a pattern fixed to the md
            // screen and the format "sqf-col-md-{0}", shown in the Appearance category.
            properties.Add(new ColumnPropertyDescriptor(propertyPrefix + "Span", CompiledLayoutRegex.MakeColumnRegex(screen), "sqf-col-" + screen + "-{0}", new Attribute[] { BasicUIBrowsableAttribute.Yes, RefreshPropertiesAttribute.Repaint, CategoryAttribute.Appearance }));
        }
    }
}

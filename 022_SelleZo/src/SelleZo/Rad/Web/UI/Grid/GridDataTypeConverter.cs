using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The value types a grid column's DataType may be (the designer sets a bound column's DataType only to one of them).</summary>
    public class GridDataTypeConverter : TypeConverter
    {
        public static readonly ICollection<Type> SupportedTypes = new List<Type>
        {
            typeof(string), typeof(char), typeof(bool),
            typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong),
            typeof(float), typeof(double), typeof(decimal),
            typeof(DateTime), typeof(TimeSpan), typeof(Guid)
        }.AsReadOnly();

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new List<Type>(SupportedTypes));
        }
    }
}

/*
 * Gives address lists a single string form, with entries joined by semicolons, and uses that form
 * both in ToString and in the type converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace SelleZo.Sequence.Net.Email
{
    [TypeConverter(typeof(EmailAddressViewListConverter))]
    public sealed class EmailAddressViewList : List<string>
    {
        public override string ToString()
        {
            // An empty list yields an empty string, and the entries "a@x" and "b@y" give
            // "a@x;b@y".
            return string.Join(";", ToArray());
        }
    }

    class EmailAddressViewListConverter : CollectionConverter
    {

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

/*
 * Extends the standard EnumConverter so that an int, besides the types the base class accepts,
 * converts straight to the matching LinkStyle member.
 */
namespace SelleZo.Sequence.Diagrams.Web
{
    using System;
    using System.Globalization;
    using System.ComponentModel;

    internal class LinkStyleEnumConverter : EnumConverter
    {
        public LinkStyleEnumConverter(Type type)
            : base(type)
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if(sourceType == typeof(int))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Only a defined member value is cast here, so an int with no LinkStyle member goes on
            // to the base converter.
            if(value is int && Enum.IsDefined(typeof(LinkStyle), value))
            {
                return (LinkStyle)((int)value);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}

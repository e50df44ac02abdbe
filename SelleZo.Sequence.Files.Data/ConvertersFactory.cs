using System;
using System.Collections.Generic;
using System.Globalization;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// Builds, once per field, the delegate that turns a field value into the file's value: the
    /// field's own converter if it names one, else the default converter for its type, then wrapped
    /// by the format's wrapper.
    /// </summary>
    public class ConvertersFactory<TField, TFileFieldValue>
        where TField : FieldDefinition
    {
        private readonly Dictionary<TField, ConvertDelegate<TFileFieldValue>> converters = new Dictionary<TField, ConvertDelegate<TFileFieldValue>>();

        public void Init(FieldsDictionary<TField> fields, CultureInfo culture, IDefaultToFieldValueConverter<TFileFieldValue> defaultConverter, ConvertDelegateWrapper<TField, TFileFieldValue> wrapper)
        {
            if (fields == null)
            {
                throw new ArgumentNullException(nameof(fields));
            }

            converters.Clear();
            foreach (var field in fields)
            {
                var fieldConverter = (field as IToFieldValueConvertible<TFileFieldValue>)?.ToConverter;
                var fieldType = field.FieldType;
                ConvertDelegate<TFileFieldValue> convert = fieldConverter != null
                    ? value => fieldConverter.Convert(value, culture)
                    : (ConvertDelegate<TFileFieldValue>)(value => defaultConverter.Convert(value, fieldType, culture));
                converters[field] = wrapper != null ? wrapper(field, convert) : convert;
            }
        }

        public TFileFieldValue Convert(object value, TField field)
        {
            ConvertDelegate<TFileFieldValue> convert;
            if (!converters.TryGetValue(field, out convert))
            {
                throw new ArgumentException($"No converter was made for the field '{field.Name}'.", nameof(field));
            }
            return convert(value);
        }
    }
}

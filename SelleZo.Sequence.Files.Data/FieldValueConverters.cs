using System.Globalization;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// Converts a value as the file holds it into a field value.
    /// </summary>
    public interface IFromFieldValueConverter<TFileFieldValue>
    {
        object Convert(TFileFieldValue value, CultureInfo culture);
    }

    /// <summary>
    /// Converts a field value into the form the file holds.
    /// </summary>
    public interface IToFieldValueConverter<TFileFieldValue>
    {
        TFileFieldValue Convert(object value, CultureInfo culture);
    }

    /// <summary>
    /// A field that may name its own converter from the file's values.
    /// </summary>
    public interface IFromFieldValueConvertible<TFileFieldValue>
    {
        IFromFieldValueConverter<TFileFieldValue> FromConverter { get; }
    }

    /// <summary>
    /// A field that may name its own converter to the file's values.
    /// </summary>
    public interface IToFieldValueConvertible<TFileFieldValue>
    {
        IToFieldValueConverter<TFileFieldValue> ToConverter { get; }
    }

    /// <summary>
    /// Converts a field value by the field's type alone, when the field names no converter of its own.
    /// </summary>
    public interface IDefaultToFieldValueConverter<TFileFieldValue>
    {
        TFileFieldValue Convert(object value, FieldTypeKind fieldType, CultureInfo culture);
    }

    /// <summary>
    /// A converter that can tell beforehand whether its output may contain a given text (e.g. a
    /// field separator).
    /// </summary>
    public interface IFormattedOutputPredictor
    {
        bool FormattedOutputMightContain(string text, CultureInfo culture);
    }

    /// <summary>
    /// Converts one field value for writing.
    /// </summary>
    public delegate TFileFieldValue ConvertDelegate<TFileFieldValue>(object value);

    /// <summary>
    /// Wraps a field's conversion in more work (e.g. quoting), chosen once per field.
    /// </summary>
    public delegate ConvertDelegate<TFileFieldValue> ConvertDelegateWrapper<TField, TFileFieldValue>(TField field, ConvertDelegate<TFileFieldValue> convertDelegate);
}

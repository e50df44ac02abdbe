/*
 * Holds one field's advanced conversion setting: the direction (ConverterType), the field kind, an
 * optional culture, and a string converter for each direction. The class is marked Serializable,
 * and the parameterless constructor leaves every member at its default.
 */
namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    using System;
    using System.Globalization;
    using System.Xml.Serialization;

    [Serializable]
    public class AdvancedOption
    {
        public ConverterType ConverterType { get; set; }
        public FieldTypeKind FieldTypeKind { get; set; }
        public CultureInfo Culture { get; set; }
        public IFromFieldValueConverter<string> FromConverter { get; set; }
        public IToFieldValueConverter<string> ToConverter { get; set; }

        public AdvancedOption() { }

        /// <summary>
        /// The culture is optional and stays null when omitted. The Boolean editor fills only the
        /// converter that matches the direction and passes null for the other one.
        /// </summary>
        public AdvancedOption(ConverterType converterType, FieldTypeKind fieldTypeKind, IFromFieldValueConverter<string> fromConverter, IToFieldValueConverter<string> toConverter, CultureInfo culture = null)
        {
            this.ConverterType = converterType;
            this.FieldTypeKind = fieldTypeKind;
            this.FromConverter = fromConverter;
            this.ToConverter = toConverter;
            this.Culture = culture;
        }
    }
}

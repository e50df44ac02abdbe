using System;
using Microsoft.VisualBasic.FileIO;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Files.Data.Csv
{
    /// <summary>
    /// Represents a CSV file field definition. Use this object to define the name and the type of the field as well as the way the field 
    /// must be read from the file.
    /// </summary>
    [Serializable]
    public class CsvFieldDefinition : FieldDefinition, IFromFieldValueConvertible<string>, IToFieldValueConvertible<string>
    {
        /// <summary>
        /// Gets or sets the order of this field in the file.
        /// </summary>
        public int SourceIndex
        {
            get { return Get<int>(nameof(SourceIndex)); }
            set { Set(nameof(SourceIndex), value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="IFromFieldValueConverter{TFileFieldValue}"/> object that 
        /// converts the string value to field value. It may be <b>null</b> in cases when the 
        /// field is of primitive type and conversion from string occurs internally by the library.
        /// </summary>
        public IFromFieldValueConverter<string> FromConverter
        {
            get { return Get<IFromFieldValueConverter<string>>(nameof(FromConverter)); }
            set { Set(nameof(FromConverter), value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="IToFieldValueConverter{TFileFieldValue}"/> object that 
        /// converts the write field value to appropriate string format. It may be <b>null</b> 
        /// in cases when the field is of primitive type and conversion from string occurs 
        /// internally by the library.
        /// </summary>
        public IToFieldValueConverter<string> ToConverter
        {
            get { return Get<IToFieldValueConverter<string>>(nameof(ToConverter)); }
            set { Set(nameof(ToConverter), value); }
        }

        /// <summary>
        /// Gets or sets the width of this field in the file. Use this value for files with 
        /// <see cref="CsvFileDefinition.FieldType"/> type <see cref="CsvFieldType.FixedWidth"/>.
        /// You don't need to initialize this value for files with <see cref="CsvFileDefinition.FieldType"/>
        /// of type <see cref="CsvFieldType.Delimited"/>. This property is ignored in this case.
        /// </summary>
        public int? FieldWidth
        {
            get { return Get<int?>(nameof(FieldWidth)); }
            set { Set(nameof(FieldWidth), value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDefinition"/> class.
        /// </summary>
        public CsvFieldDefinition()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDefinition"/> class and sets the <see cref="FieldDefinition.Name"/> property to <paramref name="name"/>.
        /// </summary>
        /// <param name="name">The field name. Must be unique in the collection.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="name"/> is null.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="name"/> is empty.</exception>
        public CsvFieldDefinition(string name)
            : base(name)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDefinition"/> class, sets the <see cref="FieldDefinition.Name"/> property to <paramref name="name"/> and <see cref="SourceIndex"/> property to <paramref name="sourceIndex"/>.
        /// </summary>
        /// <param name="name">The field name. Must be unique in the collection.</param>
        /// <param name="sourceIndex">A value indicating the order of this field in the file.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="name"/> is null.</exception>
        /// <exception cref="System.ArgumentException"><paramref name="name"/> is empty.</exception>
        public CsvFieldDefinition(string name, int sourceIndex)
            : this(name)
        {
            SourceIndex = sourceIndex;
        }

        /// <summary>
        /// Copies name, display order, type, nullability and converters from a generic field;
        /// SourceIndex and FieldWidth are not copied and stay at their defaults. An existing CSV
        /// field is returned as is, not copied.
        /// </summary>
        internal static CsvFieldDefinition ToCsvFieldDefinition(FieldDefinition fieldDefinition)
        {
            var csvFieldDefinition = fieldDefinition as CsvFieldDefinition;
            if (!(fieldDefinition is CsvFieldDefinition))
            {
                csvFieldDefinition = new CsvFieldDefinition(fieldDefinition.Name);
                csvFieldDefinition.DisplayOrder = fieldDefinition.DisplayOrder;
                csvFieldDefinition.FieldType = fieldDefinition.FieldType;
                csvFieldDefinition.IsNullable = fieldDefinition.IsNullable;
                csvFieldDefinition.FromConverter = (fieldDefinition as IFromFieldValueConvertible<string>)?.FromConverter;
                csvFieldDefinition.ToConverter = (fieldDefinition as IToFieldValueConvertible<string>)?.ToConverter;
            }

            return csvFieldDefinition;
        }
    }
}

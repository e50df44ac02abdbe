using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Files.Data.OpenXml
{
    /// <summary>
    /// What the file writer does with characters a spreadsheet cell cannot hold.
    /// </summary>
    public enum InvalidCharacterHandlingMethod
    {
        Remove,
        Replace,
        Throw
    }

    /// <summary>
    /// The definition of a spreadsheet (Open XML) file: the sheet, whether the first row holds the
    /// headers, what is done with characters a cell cannot hold, and the fields. It reads and
    /// writes workbooks through DocumentFormat.OpenXml.
    /// </summary>
    [Serializable]
    public class OpenXmlFileDefinition : FileDefinition
    {
        public string SheetName
        {
            get { return Get<string>(nameof(SheetName), string.Empty); }
            set { Set(nameof(SheetName), value); }
        }

        public bool FirstRowContainsHeaders
        {
            get { return Get<bool>(nameof(FirstRowContainsHeaders)); }
            set { Set(nameof(FirstRowContainsHeaders), value); }
        }

        public InvalidCharacterHandlingMethod InvalidCharacterHandling
        {
            get { return Get<InvalidCharacterHandlingMethod>(nameof(InvalidCharacterHandling)); }
            set { Set(nameof(InvalidCharacterHandling), value); }
        }

        public List<OpenXmlFieldDefinition> Fields
        {
            get
            {
                var value = Get<List<OpenXmlFieldDefinition>>(nameof(Fields));
                if (value == null)
                {
                    value = new List<OpenXmlFieldDefinition>();
                    Set(nameof(Fields), value);
                }
                return value;
            }
        }

        internal override FileDataReader GetDataReader(Stream stream)
        {
            return new OpenXmlFileDataReader(this, stream);
        }

        internal override IDataWriter GetDataWriter(Stream stream)
        {
            return new OpenXmlWriter(stream, this);
        }

        /// <summary>
        /// The letters of a column from its index: 0 is A, 26 is AA.
        /// </summary>
        internal static string ColumnName(int index)
        {
            var name = string.Empty;
            for (index++; index > 0; index = (index - 1) / 26)
            {
                name = (char)('A' + (index - 1) % 26) + name;
            }
            return name;
        }

        /// <summary>
        /// The column index of a cell reference such as "B7".
        /// </summary>
        internal static int ColumnIndex(string cellReference)
        {
            var index = 0;
            foreach (var c in cellReference.TakeWhile(char.IsLetter))
            {
                index = index * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
            }
            return index - 1;
        }

        internal override void ValidateInstance(ValidationContext context)
        {
        }
    }

    /// <summary>
    /// A field of a spreadsheet file: the column it is read from and its value converters.
    /// </summary>
    [Serializable]
    public class OpenXmlFieldDefinition : FieldDefinition, IFromFieldValueConvertible<string>, IToFieldValueConvertible<string>
    {
        public OpenXmlFieldDefinition()
        {
        }

        public OpenXmlFieldDefinition(string name) : base(name)
        {
        }

        public int SourceIndex
        {
            get { return Get<int>(nameof(SourceIndex)); }
            set { Set(nameof(SourceIndex), value); }
        }

        public IFromFieldValueConverter<string> FromConverter
        {
            get { return Get<IFromFieldValueConverter<string>>(nameof(FromConverter)); }
            set { Set(nameof(FromConverter), value); }
        }

        public IToFieldValueConverter<string> ToConverter
        {
            get { return Get<IToFieldValueConverter<string>>(nameof(ToConverter)); }
            set { Set(nameof(ToConverter), value); }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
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
    /// headers, what is done with characters a cell cannot hold, and the fields. Written from the file
    /// data designer's callers (043), which only edit these settings; no part holds the spreadsheet
    /// reader or writer, so reading or writing through this definition is refused.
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
            throw new NotSupportedException("No spreadsheet reader is in the build.");
        }

        internal override IDataWriter GetDataWriter(Stream stream)
        {
            throw new NotSupportedException("No spreadsheet writer is in the build.");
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

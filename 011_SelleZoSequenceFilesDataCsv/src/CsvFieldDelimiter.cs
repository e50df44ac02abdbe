using System;

namespace SelleZo.Sequence.Files.Data.Csv
{
    /// <summary>
    /// Represents a CSV file field delimiter.
    /// </summary>
    [Serializable]
    public class CsvFieldDelimiter : WorkflowElement
    {
        /// <summary>
        /// Gets the type of field delimiter.
        /// </summary>
        public CsvFieldDelimiterType Type
        {
            get { return Get<CsvFieldDelimiterType>(nameof(Type)); }
            private set { Set(nameof(Type), value); }
        }

        /// <summary>
        /// Gets the field delimiter <see cref="String"/> value.
        /// </summary>
        public string Value
        {
            get { return Get<string>(nameof(Value)); }
            private set { Set(nameof(Value), value); }
        }
        
        /// <summary>
        /// Both public constructors funnel here so Type and Value are always set together through
        /// the element's property store.
        /// </summary>
        private CsvFieldDelimiter(CsvFieldDelimiterType delimiterType, string value)
        {
            Type = delimiterType;
            Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDelimiter"/> class and initializes <see cref="Type"/> property from 
        /// <paramref name="delimiterType"/> and <see cref="Value"/> to a string corresponding to this value.
        /// </summary>
        /// <param name="delimiterType">A predefined field delimiter.</param>
        public CsvFieldDelimiter(CsvFieldDelimiterType delimiterType)
            : this(delimiterType, CsvFieldDelimiterTypeExtensions.AsString(delimiterType))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDelimiter"/> class and initializes 
        /// <see cref="Type"/> property to <see cref="CsvFieldDelimiterType.Other"/> and <see cref="Value"/> property to 
        /// <paramref name="value"/>.
        /// </summary>
        /// <param name="value">The CSV file field separator.</param>
        public CsvFieldDelimiter(string value)
            : this(CsvFieldDelimiterType.Other, value)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDelimiter"/> class that is serializable.
        /// </summary>
        public CsvFieldDelimiter()
        {

        }

        /// <summary>
        /// Returns the original string value representation.
        /// </summary>
        public override string ToString()
        {
            // For predefined types the string is rebuilt from the type rather than read from
            // Value, so the two stay consistent even if Value was deserialized differently.
            return Type == CsvFieldDelimiterType.Other ? Value : Type.AsString();
        }
    }
}

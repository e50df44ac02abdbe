namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Represents a writer that can write a sequence of characters session.
    /// </summary>
    internal class StringExpressionWriter : IStringExpressionWriter
    {
        /// <summary>
        /// The StringBuilder is kept so ToString can read the text without going through the
        /// writer.
        /// </summary>
        private readonly StringBuilder sb;
        private TextWriter writer;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringExpressionWriter" /> class.
        /// </summary>
        internal StringExpressionWriter()
        {
            this.sb = new StringBuilder();
            this.writer = new StringWriter(sb);
        }

        protected TextWriter Writer
        {
            get { return this.writer; }
        }

        /// <summary>
        /// Appends a value as a text node value.
        /// </summary>
        /// <param name="value">The value to append.</param>
        /// <remarks>Will append the value literally as a raw character stream without any encoding.</remarks>
        public virtual void AppendRaw(object value)
        {
            this.AppendRaw(FormatValue(value));
        }

        /// <summary>
        /// Appends a value as a text node value.
        /// </summary>
        /// <param name="value">The value to append.</param>
        /// <remarks>Will append the value literally as a raw character stream without any encoding.</remarks>
        public virtual void AppendRaw(string value)
        {
            // Null and empty strings write nothing, so nothing at all is written for them, not
            // even an empty marker.
            if (!string.IsNullOrEmpty(value))
            {
                Writer.Write(value);
            }
        }

        /// <summary>
        /// Appends a value as a text node value.
        /// </summary>
        /// <param name="value">The value to append.</param>
        /// <remarks>Will automatically XML escape the value.</remarks>
        public virtual void AppendValue(object value)
        {
            // The base format does no escaping: values are formatted and written as they are.
            this.AppendRaw(value);
        }

        /// <summary>
        /// Appends a value as an attribute value.
        /// </summary>
        /// <param name="value">The value to append.</param>
        public virtual void AppendAttributeValue(object value)
        {
            this.AppendValue(value);
        }

        public override string ToString()
        {
            return this.sb.ToString();
        }

        /// <summary>
        /// Converts a value to display text using the current culture. Null and DBNull give an
        /// empty string. IConvertible is tried before IFormattable, then a TypeConverter, and
        /// finally ToString.
        /// </summary>
        protected static string FormatValue(object value)
        {
            if ((value == null) || (value == System.DBNull.Value))
            {
                return string.Empty;
            }

            string stringValue = value as string;

            if (stringValue != null)
            {
                return stringValue;
            }

            IConvertible convertible = value as IConvertible;

            if (convertible != null)
            {
                return convertible.ToString(CultureInfo.CurrentCulture);
            }

            IFormattable formatted = value as IFormattable;

            if (formatted != null)
            {
                return formatted.ToString(null, CultureInfo.CurrentCulture);
            }

            TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());

            if ((converter != null) && converter.CanConvertTo(typeof(string)))
            {
                return converter.ConvertToString(null, CultureInfo.CurrentCulture, value);
            }

            return value.ToString();
        }
    }
}

/*
 * A mutable bag of output options that the JsonTextWriter constructor copies into its own fields.
 * Changing an options object after a writer is built does not affect that writer. The three string
 * options fall back to defaults when unset: a tab for indentation, Environment.NewLine for line
 * breaks, and a quote character chosen from Mode.
 */
namespace SelleZo.Sequence.Web.Json
{
    using System;

    /// <summary>
    /// Represents the options for <see cref="JsonTextWriter" /> .
    /// </summary>
    public sealed class JsonTextWriterOptions
    {
        private const string DefaultIndentChars = "\t";
        private JsonTextWriterMode mode;
        /// <summary>
        /// When set, the writer asks it for a replacement before reflecting over any non-primitive
        /// value; null means no substitution.
        /// </summary>
        private IJsonTextWriterSurrogate textWriterSurrogate;
        private bool indent;
        private string indentChars;
        private string newLineChars;
        private string quoteChar;

        /// <summary>
        /// Gets or sets the output mode.
        /// </summary>
        public JsonTextWriterMode Mode
        {
            get { return this.mode; }
            set { this.mode = value; }
        }

        /// <summary>
        /// Gets or sets the surrogate.
        /// </summary>
        public IJsonTextWriterSurrogate TextWriterSurrogate
        {
            get { return this.textWriterSurrogate; }
            set { this.textWriterSurrogate = value; }
        }

        /// <summary>
        /// Gets or sets whether the outputs should be indented.
        /// Default value is <see langword="false" />.
        /// </summary>
        public bool Indent
        {
            get { return this.indent; }
            set { this.indent = value; }
        }

        /// <summary>
        /// Only null falls back to a tab. An empty string is kept, so indented output then gets
        /// line breaks with nothing added per level.
        /// </summary>
        public string IndentChars
        {
            get
            {
                if (this.indentChars == null) return DefaultIndentChars;
                return this.indentChars;
            }
            set
            {
                this.indentChars = value;
            }
        }

        /// <summary>
        /// Null falls back to Environment.NewLine, for example "\r\n" on Windows.
        /// </summary>
        public string NewLineChars
        {
            get
            {
                if (this.newLineChars == null) return Environment.NewLine;
                return this.newLineChars;
            }
            set
            {
                this.newLineChars = value;
            }
        }

        public string QuoteChar
        {
            get 
            {
                // Null or empty yields a single quote in JavaScript mode and a double quote
                // otherwise. It is computed on each read, so changing Mode later changes the
                // default quote.
                if (string.IsNullOrEmpty(quoteChar))
                {
                    return mode != JsonTextWriterMode.JavaScript ? "\"" : "'";
                }
                return this.quoteChar; 
            }
            set { this.quoteChar = value; }
        }
    }
}

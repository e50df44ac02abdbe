namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Web;
    using SelleZo.Sequence.Data.Modeling;

    /// <summary>
    /// The base of the UI generation templates (text templates preprocessed to classes): a template's
    /// <see cref="TransformText"/> reads the <see cref="UIGenerationContext"/> from its session under
    /// "UIGenerationContext" and writes the controls' markup, indented, to its generation environment.
    /// </summary>
    public abstract class UIGenerator : IUIGenerator
    {
        /// <summary>
        /// One level of indentation of the generated markup.
        /// </summary>
        protected const string space = "    ";

        private StringBuilder generationEnvironment;
        private List<int> indentLengths = new List<int>();
        private string currentIndent = string.Empty;
        private bool endsWithNewline;
        private readonly ToStringInstanceHelper toStringHelper = new ToStringInstanceHelper();

        /// <summary>
        /// Creates the template output.
        /// </summary>
        public abstract string TransformText();

        /// <summary>
        /// Generates the markup of the context: a fresh output and a session holding the context.
        /// </summary>
        public string Generate(UIGenerationContext context)
        {
            this.generationEnvironment = new StringBuilder();
            this.indentLengths.Clear();
            this.currentIndent = string.Empty;
            this.endsWithNewline = false;
            this.Session = new Dictionary<string, object> { { "UIGenerationContext", context } };
            return TransformText();
        }

        /// <summary>
        /// The template's parameters; the generator puts the context under "UIGenerationContext".
        /// </summary>
        public virtual IDictionary<string, object> Session { get; set; }

        /// <summary>
        /// The text written so far.
        /// </summary>
        protected StringBuilder GenerationEnvironment
        {
            get { return this.generationEnvironment ?? (this.generationEnvironment = new StringBuilder()); }
            set { this.generationEnvironment = value; }
        }

        /// <summary>
        /// The indentation put before each line written.
        /// </summary>
        public string CurrentIndent
        {
            get { return this.currentIndent; }
        }

        /// <summary>
        /// Formats the values written into the template output.
        /// </summary>
        public ToStringInstanceHelper ToStringHelper
        {
            get { return this.toStringHelper; }
        }

        /// <summary>
        /// Writes the text, each of its lines after the current indentation.
        /// </summary>
        public void Write(string textToAppend)
        {
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            // The indent goes at the start of the output and after each new line that text follows.
            if (GenerationEnvironment.Length == 0 || this.endsWithNewline)
            {
                GenerationEnvironment.Append(this.currentIndent);
                this.endsWithNewline = false;
            }
            if (textToAppend.EndsWith(Environment.NewLine, StringComparison.CurrentCulture))
            {
                this.endsWithNewline = true;
            }
            if (this.currentIndent.Length == 0)
            {
                GenerationEnvironment.Append(textToAppend);
                return;
            }
            textToAppend = textToAppend.Replace(Environment.NewLine, Environment.NewLine + this.currentIndent);
            if (this.endsWithNewline)
            {
                GenerationEnvironment.Append(textToAppend, 0, textToAppend.Length - this.currentIndent.Length);
            }
            else
            {
                GenerationEnvironment.Append(textToAppend);
            }
        }

        /// <summary>
        /// Writes the text and a new line.
        /// </summary>
        public void WriteLine(string textToAppend)
        {
            Write(textToAppend);
            GenerationEnvironment.AppendLine();
            this.endsWithNewline = true;
        }

        /// <summary>
        /// Adds one level of indentation.
        /// </summary>
        public void PushIndent(string indent)
        {
            if (indent == null)
            {
                throw new ArgumentNullException("indent");
            }
            this.currentIndent = this.currentIndent + indent;
            this.indentLengths.Add(indent.Length);
        }

        /// <summary>
        /// Removes the last level of indentation; nothing when there is none.
        /// </summary>
        public string PopIndent()
        {
            string returnValue = string.Empty;
            if (this.indentLengths.Count > 0)
            {
                int indentLength = this.indentLengths[this.indentLengths.Count - 1];
                this.indentLengths.RemoveAt(this.indentLengths.Count - 1);
                if (indentLength > 0)
                {
                    returnValue = this.currentIndent.Substring(this.currentIndent.Length - indentLength);
                    this.currentIndent = this.currentIndent.Remove(this.currentIndent.Length - indentLength);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Removes all indentation.
        /// </summary>
        public void ClearIndent()
        {
            this.indentLengths.Clear();
            this.currentIndent = string.Empty;
        }

        /// <summary>
        /// The data key names of the query's rows: its element type's key members, comma separated.
        /// </summary>
        protected static string GetKeyFields(QueryUIBuilder query)
        {
            return string.Join(",", query.EntityQuery.ElementType.KeyMembers.Select(m => m.Name).ToArray());
        }

        /// <summary>
        /// The name of another query of the model, in the namespace of the query being generated.
        /// </summary>
        protected static string GenerateQueryName(UIGenerationContext context, string localName)
        {
            return new EntityName(localName, new EntityName(context.Query.Name).Namespace).ToString();
        }

        /// <summary>
        /// Writes, after a property's control, the validator of an updatable property that can't be
        /// empty and the binding of the control to the property.
        /// </summary>
        protected void WriteBinding(PropertyUIBuilder property, string controlId)
        {
            if (property.EntityProperty.IsUpdatable && !property.EntityProperty.Nullable)
            {
                Write("<sq8:RequiredFieldValidator runat=\"server\" Display=\"Dynamic\" ErrorMessage=\"");
                Write(ToStringHelper.ToStringWithCulture(property.EntityProperty.DisplayName));
                Write(" must be filled\" ID=\"rfv");
                Write(ToStringHelper.ToStringWithCulture(property.EntityProperty.Name));
                Write("\" ControlToValidate=\"");
                Write(ToStringHelper.ToStringWithCulture(controlId));
                Write("\"></sq8:RequiredFieldValidator>\r\n");
            }
            Write("<sq:BindableControl runat=\"server\" TargetControlID=\"");
            Write(ToStringHelper.ToStringWithCulture(controlId));
            Write("\" DataField=\"");
            Write(ToStringHelper.ToStringWithCulture(HtmlAttributeEncode(property.EntityProperty.Name)));
            Write("\"></sq:BindableControl>");
        }

        /// <summary>
        /// Encodes a value for an attribute of the generated markup.
        /// </summary>
        protected static string HtmlAttributeEncode(string value)
        {
            return HttpUtility.HtmlAttributeEncode(value);
        }

        /// <summary>
        /// Encodes a value for the text of the generated markup.
        /// </summary>
        protected static string HtmlEncode(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }

        /// <summary>
        /// Formats values with the invariant culture (or the one set).
        /// </summary>
        public class ToStringInstanceHelper
        {
            private IFormatProvider formatProvider = CultureInfo.InvariantCulture;

            public IFormatProvider FormatProvider
            {
                get { return this.formatProvider; }
                set { if (value != null) { this.formatProvider = value; } }
            }

            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                {
                    throw new ArgumentNullException("objectToConvert");
                }
                IConvertible convertible = objectToConvert as IConvertible;
                if (convertible != null)
                {
                    return convertible.ToString(this.formatProvider);
                }
                return objectToConvert.ToString();
            }
        }
    }
}

/*
 * Design-time binding for a string-based body type. It holds the body text and a hasValue flag,
 * saves and loads them as a Body XML element, and turns them into a LINQ expression. That
 * expression constructs the parent's body type with its Value property set from the parsed text.
 * Subclasses change only the parse format, through the attribute on their Body override.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using SelleZo.Sequence.Dynamic;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Expressions;
    using System.Security.Principal;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using LinqExpression = System.Linq.Expressions.Expression;

    public class StringBodyTypeBuilderBinding : TypeBuilderBinding
    {
        /// <summary>
        /// Separates an explicit empty string from no value at all, since IsNull needs both the
        /// flag and the text.
        /// </summary>
        private bool hasValue;
        private string body;

        public StringBodyTypeBuilderBinding(Binding parent)
            : base(parent)
        { }

        [Browsable(false)]
        public override bool IsNull
        {
            // For example, "" with hasValue true is not null, "" without the flag is null, and "x"
            // is never null.
            get { return !hasValue && string.IsNullOrEmpty(body); }
            set
            {
                // Marking the body as null clears the text; marking it not null sets the flag,
                // so an empty string still counts as a value.
                if (value)
                {
                    body = null;
                }

                hasValue = !value;
            }
        }

        [SqExpression(Format = SqExpressionFormat.String)]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.WorkflowCodeExpressionWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public virtual string Body
        {
            // The setter leaves hasValue unchanged, so setting "" alone still leaves the binding
            // null.
            get { return body; }
            set { body = value; }
        }

        /// <summary>
        /// The body type (the parent binding's type) with its Value set from the body text, read
        /// in the format the Body property declares.
        /// </summary>
        protected override LinqExpression ToExpression(BindingContext ctx)
        {
            // Parent has to be a TypeTypeBinding, or the cast throws; DerivedType is the concrete
            // body class, such as JsonBody.
            var type = ((TypeTypeBinding)Parent).DerivedType;

            if (IsNull)
            {
                // A typed null constant keeps the expression's type equal to the body type.
                return LinqExpression.Constant(null, type);
            }

            // Reads the SqExpression attribute from the runtime type's Body, so JsonString or
            // XmlString replaces String in the subclasses; First throws if no attribute is found.
            var format = GetType().GetProperty("Body").GetCustomAttributes(typeof(SqExpressionAttribute), true).Cast<SqExpressionAttribute>().First().Format;
            // A null body is parsed as an empty string; the Body of the parsed result is the value
            // expression.
            var value = SqExpression.Create(body ?? string.Empty, format).Parse(typeof(string), ctx.ParseContext).Body;

            // Equivalent to new T { Value = parsed }, so the body type needs a settable Value
            // property.
            return LinqExpression.MemberInit(LinqExpression.New(type), LinqExpression.Bind(type.GetProperty("Value"), value));
        }

        protected override void Load(XContainer xContainer)
        {
            if (xContainer != null)
            {
                var xBody = xContainer.Element(Namespace + "Body");

                if (xBody != null)
                {
                    // Without a HasValue attribute, the flag keeps its current value instead of
                    // being reset.
                    var xHasValue = xBody.Attribute("HasValue");

                    if (xHasValue != null)
                    {
                        this.hasValue = (bool)xHasValue;
                    }

                    // An empty element gives "", so without the attribute it loads as a null
                    // binding.
                    this.body = xBody.Value;
                }
            }
        }

        protected override void Save(XContainer xContainer)
        {
            // A null binding writes no element, and Load then leaves both fields as they were.
            if (!IsNull)
            {
                var xBody = new XElement(Namespace + "Body", body);

                // For example, "" with the flag saves as an empty Body element with
                // HasValue="true", which Load reads back as "" with the flag set.
                if (hasValue)
                {
                    xBody.Add(new XAttribute("HasValue", true));
                }

                xContainer.Add(xBody);
            }
        }
    }
}

/*
 * Designer binding for XML string bodies that behaves like the string binding, except that its
 * Body is declared as an XML string expression.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using SelleZo.Sequence.Dynamic;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Expressions;
    using System.Security.Principal;
    using System.Xml.Serialization;

    public class XmlBodyTypeBuilderBinding : StringBodyTypeBuilderBinding
    {
        public XmlBodyTypeBuilderBinding(Binding parent)
            : base(parent)
        { }

        /// <summary>
        /// The override exists to carry this attribute, which the base ToExpression reads to parse
        /// the text as an XML string.
        /// </summary>
        [SqExpression(Format = SqExpressionFormat.XmlString)]
        public override string Body
        {
            get { return base.Body; }
            set { base.Body = value; }
        }
    }
}

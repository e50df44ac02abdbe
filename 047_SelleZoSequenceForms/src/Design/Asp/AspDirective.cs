/*
 * A directive element that hands its name, attributes and content to AspElement and always passes
 * true as the empty flag.
 */
namespace SelleZo.Sequence.Forms.Design.Asp
{
    internal class AspDirective : AspElement
    {
        internal AspDirective(
            AspName name,
            AspAttributeCollection attributes,
            AspTextFragment content)
                : base(name, attributes, content, true)
        {
        }

        internal override AspNodeType NodeType
        {
            get { return AspNodeType.Directive; }
        }
    }
}

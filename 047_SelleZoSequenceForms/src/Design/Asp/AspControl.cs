/*
 * An element of node kind Control; it hands its name, attributes, content and empty flag unchanged
 * to AspElement.
 */
namespace SelleZo.Sequence.Forms.Design.Asp
{
    using System.Web.UI;

    internal class AspControl : AspElement
    {
        internal AspControl(
            AspName name,
            AspAttributeCollection attributes,
            AspTextFragment content,
            bool isEmpty)
                : base(name, attributes, content, isEmpty)
        {
        }

        internal override AspNodeType NodeType
        {
            get { return AspNodeType.Control; }
        }
    }
}

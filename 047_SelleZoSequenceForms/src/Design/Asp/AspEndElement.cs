/*
 * Represents a closing tag as a node carrying only its source fragment and its tag name, rebuilt
 * from the name's string form.
 */
namespace SelleZo.Sequence.Forms.Design.Asp {
    internal class AspEndElement : AspNode {
        AspName name;

        internal AspEndElement(AspName name, AspTextFragment content)
            : base(content) {
            this.name = (AspName)name.ToString();
        }

        internal override AspNodeType NodeType {
            get { return AspNodeType.EndElement; }
        }

        internal AspName Name {
            get { return name; }
        }
    }
}

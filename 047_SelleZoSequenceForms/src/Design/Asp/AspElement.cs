/*
 * Represents a start or self-closing tag with its name, its attributes and the isEmpty flag given
 * at construction. It ties the attributes to this element so their edits land in the element's
 * document text.
 */
namespace SelleZo.Sequence.Forms.Design.Asp {
    internal class AspElement : AspNode {
        AspName name;
        AspAttributeCollection attributes;
        bool isEmpty;

        internal AspElement(AspName name, AspAttributeCollection attributes, AspTextFragment content, bool isEmpty)
            : base(content) {
            this.name = (AspName)name.ToString();
            this.attributes = attributes;
            this.isEmpty = isEmpty;
        }

        internal override AspNodeType NodeType {
            get { return AspNodeType.Element; }
        }

        internal AspName Name {
            get { return name; }
        }

        internal AspAttributeCollection Attributes {
            // Created on first use and attached at once, so name-based edits have a parent
            // element.
            get {
                if (attributes == null) {
                    attributes = new AspAttributeCollection();
                    attributes.AttachParent(this);
                }

                return attributes;
            }
        }

        internal bool IsEmpty {
            get { return isEmpty; }
        }

        /// <summary>
        /// Re-attaches existing attributes after joining a document so their fragments get
        /// registered.
        /// </summary>
        internal override void AttachDocument(AspDocument document) {
            base.AttachDocument(document);
            if (attributes != null) {
                attributes.AttachParent(this);
            }
        }
    }
}

/*
 * Holds one CSS declaration from a style attribute as a name fragment and an optional value
 * fragment. Unlike an element attribute, Value returns the raw value text with no decoding or
 * quote removal, and ToString joins name and value with a colon.
 */
namespace SelleZo.Sequence.Forms.Design.Asp {
    internal class AspCssStyleAttribute {
        /// <summary>
        /// Null when the declaration has a name but no value.
        /// </summary>
        AspValue value;
        AspName name;

        internal AspCssStyleAttribute(AspName name, AspValue value) {
            this.name = name;
            this.value = value;
        }

        internal AspName Name {
            get {
                return name;
            }
        }

        internal AspTextFragment NameFragment {
            get {
                return name.Content;
            }
        }

        internal AspTextFragment ValueFragment {
            get {
                if (value != null) {
                    return value.Content;
                }

                return null;
            }

            set {
                this.value = new AspValue(value);
            }
        }

        internal string Value {
            get {
                return value != null ? value.ToString() : null;
            }
        }

        public override string ToString() {
            string attribute = name.ToString();
            if (value != null) {
                attribute += ":" + value;
            }
            return attribute;
        }
    }
}

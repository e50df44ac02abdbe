/*
 * Models one markup attribute as a name fragment and an optional value fragment over the loader
 * text. The stored value becomes plain text by HTML-decoding it and then stripping one pair of
 * matching outer quotes. ToString rebuilds the name=value source text.
 */
using System;

namespace SelleZo.Sequence.Forms.Design.Asp {
    internal class AspAttribute {
        /// <summary>
        /// Null for a name-only attribute; ValueFragment, Value and the raw and decoded values then
        /// all return null.
        /// </summary>
        AspValue value;
        AspName name;

        internal AspAttribute(AspName name, AspValue value) {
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

        /// <summary>
        /// Decodes first and unquotes second, so a raw value "a&amp;amp;b" in double quotes becomes
        /// a&amp;b. A one-character value such as a lone quote is returned as is, because stripping
        /// needs at least two characters.
        /// </summary>
        internal string Value {
            get {
                string value = DecodedRawValue;
                if (value == null) {
                    return null;
                }

                if (value.Length >= 2
                    && ((value.StartsWith("\"", StringComparison.Ordinal)
                         && value.EndsWith("\"", StringComparison.Ordinal))
                        || (value.StartsWith("'", StringComparison.Ordinal)
                            && value.EndsWith("'", StringComparison.Ordinal)))) {
                    return value.Substring(1, value.Length - 2);
                }

                return value;
            }
        }

        private string DecodedRawValue {
            get {
                string rawValue = RawValue;
                return rawValue == null ? null : System.Web.HttpUtility.HtmlDecode(rawValue);
            }
        }

        private string RawValue {
            get {
                return value == null ? null : value.ToString();
            }
        }

        public override string ToString() {
            string attribute = name.ToString();
            if (value != null) {
                attribute += "=" + value;
            }
            return attribute;
        }
    }
}

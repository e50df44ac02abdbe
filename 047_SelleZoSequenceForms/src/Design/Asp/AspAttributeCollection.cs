/*
 * Holds the attributes of one element and edits them in place in the owning document's loader
 * text. Reads go through the parsed fragments, while writes insert, replace or remove source text
 * and keep fragment offsets in step. Edits by name need a parent element attached to a document;
 * without one they do nothing. The style attribute is also exposed per property through a lazily
 * built style collection, which is dropped whenever an existing style attribute is rewritten, so
 * the next lookup parses the new text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design.Asp {
    internal class AspAttributeCollection : ICollection, IEnumerable<AspAttribute> {
        IList<AspAttribute> items;
        AspElement parent;
        AspCssStyleAttributeCollection cssStyle;

        internal AspAttributeCollection() {
            items = new List<AspAttribute>();
            cssStyle = null;
        }

        /// <summary>
        /// Reads return the decoded, unquoted value or null. Writing null removes the attribute,
        /// and writing any other value adds or replaces it in the source.
        /// </summary>
        internal string this[AspName name] {
            get {
                var attribute = GetAttribute(name);
                return attribute != null ? attribute.Value : null;
            }
            set {
                Add(name.ToString(), value);
            }
        }

        internal string this[int index] {
            get {
                if (IsElement) {
                    var attribute = items[index];
                    return attribute.Value;
                }
                return items[index].Value;
            }
        }

        internal int Count {
            get { return items.Count; }
        }

        private bool IsElement {
            get { return parent != null && parent.NodeType == AspNodeType.Element; }
        }

        /// <summary>
        /// Fragments are registered only once a parent is attached; AttachParent registers any
        /// attributes added earlier.
        /// </summary>
        internal void Add(AspAttribute item) {
            if (item == null) {
                throw new ArgumentNullException("item");
            }
            items.Add(item);
            if (parent != null) {
                RegisterAttribute(item);
            }
        }

        /// <summary>
        /// End offsets are inclusive, so a tag's end offset is its closing '&gt;' and inserting
        /// there puts new text just before that character.
        /// </summary>
        internal void Add(string name, string value) {
            if (parent == null) {
                return;
            }

            AspDocument document = parent.Document;
            if (document == null) {
                return;
            }

            AspLoader loader = document.Loader;

            AspAttribute attribute = GetAttribute((AspName)name);
            if (attribute == null) {
                if (string.IsNullOrEmpty(value)) {
                    return;
                }

                value = PrepareAttributeValue(value);
                string insertText = " " + name + "=" + value;

                int parentEndOffset = parent.Content.End.Offset;
                string text = parent.Content.ToString();
                int insertOffset = 0;
                // Only the start tag is wanted, so the element text is re-read with a fresh
                // reader. The first fragment's end, relative to the element text, is shifted by
                // the element's start offset to get a document position.
                if (parent is AspControl) {
                    // in case controls contain #Eval block which contains '>'
                    var reader = AspReader.Create(new AspLoader(text));
                    reader.Read();
                    var controlStartTagFragment = reader.Fragment;

                    insertOffset = parent.Content.Start.Offset + controlStartTagFragment.End.Offset;
                    text = controlStartTagFragment.ToString();
                }
                else {
                    insertOffset = parentEndOffset;
                }

                // For self-closing tags the new text goes before the slash, or before the space
                // that precedes it, so " />" stays at the end.
                if (text.EndsWith(" />")) {
                    insertOffset -= 2;
                }
                else if (text.EndsWith("/>")) {
                    --insertOffset;
                }

                loader.Insert(insertOffset, insertText);

                // Example: name id and prepared value "a" (3 characters with quotes) inserted at
                // 10 give the text space, id, equals sign, value. The name then starts at 11 with
                // length 2 and the value at 13 with length 3.
                AspName attrName = new AspName(loader.CreateFragment(insertOffset + 1, name.Length));
                AspValue attrValue = new AspValue(loader.CreateFragment(insertOffset + name.Length + 2, value.Length));
                attribute = new AspAttribute(attrName, attrValue);
                Add(attribute);
            } else {
                if (value == null && attribute.Value == null) {
                    return;
                }

                // Rewriting style invalidates the cached style collection, which parsed the old
                // value.
                if (string.Compare(name, "style", StringComparison.OrdinalIgnoreCase) == 0) {
                    cssStyle = null;
                }

                if (value == null && attribute.Value != null) {
                    UnregisterAttribute(attribute);

                    // Removes from the space before the name through the last value character.
                    // With the name at 11 and the value ending at 15, that is 6 characters
                    // starting at 10.
                    loader.Remove(attribute.NameFragment.Start.Offset - 1, attribute.ValueFragment.End.Offset - attribute.NameFragment.Start.Offset + 2);
                    items.Remove(attribute);
                } else {
                    if (attribute.Value != null) {
                        loader.Remove(attribute.ValueFragment);
                    }

                    // Skips the name and any whitespace to look for an existing '=', so one is
                    // added only when the text has none.
                    int insertOffset = attribute.NameFragment.End.Offset + 1;
                    while (Char.IsWhiteSpace(loader.GetText(insertOffset, 1)[0])) {
                        ++insertOffset;
                    }

                    if (loader.GetText(insertOffset, 1) != "=") {
                        loader.Insert(insertOffset, "=");
                    }

                    attribute.ValueFragment = loader.Insert(insertOffset + 1, PrepareAttributeValue(value));
                    if (parent != null) {
                        attribute.ValueFragment.Register();
                    }
                }
            }
        }

        internal string GetStyleAttribute(string name) {
            if (IsElement) {
                EnsureCssStyleAttributeCollection();
                return cssStyle[(AspName)name];
            }
            return null;
        }

        internal void SetStyleAttribute(string name, string value) {
            if (IsElement) {
                EnsureCssStyleAttributeCollection();
                cssStyle[(AspName)name] = value;
            }
        }

        /// <summary>
        /// Registers every name and value fragment already collected, including those added before
        /// attachment.
        /// </summary>
        internal void AttachParent(AspElement parent) {
            this.parent = parent;
            foreach (AspAttribute attribute in this) {
                RegisterAttribute(attribute);
            }
        }

        private void RegisterAttribute(AspAttribute attr) {
            attr.NameFragment.Register();
            if (attr.ValueFragment != null) {
                attr.ValueFragment.Register();
            }
        }

        private void UnregisterAttribute(AspAttribute attr) {
            attr.NameFragment.Unregister();
            if (attr.ValueFragment != null) {
                attr.ValueFragment.Unregister();
            }
        }

        private void EnsureCssStyleAttributeCollection() {
            if (cssStyle == null) {
                cssStyle = new AspCssStyleAttributeCollection(this);
            }
        }

        /// <summary>
        /// Ensures a quoted, attribute-encoded value. Text not wrapped in matching quotes is
        /// encoded whole and put in double quotes, so a"b becomes "a&amp;quot;b". Text already
        /// wrapped keeps its own quote character and only its inside is encoded.
        /// </summary>
        static string PrepareAttributeValue(string value) {
            if (value.Length < 2 || (!value.StartsWith("\"", StringComparison.Ordinal)
                 || !value.EndsWith("\"", StringComparison.Ordinal))
                && (!value.StartsWith("'", StringComparison.Ordinal)
                    || !value.EndsWith("'", StringComparison.Ordinal))) {
                value = '"' + System.Web.HttpUtility.HtmlAttributeEncode(value) + '"';
            }
            else {
                char quote = value[0];
                value = quote
                        + System.Web.HttpUtility.HtmlAttributeEncode(value.Substring(1, value.Length - 2))
                        + quote;
            }
            return value;
        }

        #region ICollection Members

        int ICollection.Count {
            get { return Count; }
        }

        bool ICollection.IsSynchronized {
            get { return false; }
        }

        object ICollection.SyncRoot {
            get { return ((ICollection)items).SyncRoot; }
        }

        void ICollection.CopyTo(Array array, int index) {
            ((ICollection)items).CopyTo(array, index);
        }

        #endregion

        #region IEnumerable<AspAttribute> Members

        IEnumerator<AspAttribute> IEnumerable<AspAttribute>.GetEnumerator() {
            return items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return items.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Linear search using the AspName equality operator; if a name occurs twice, the first
        /// match wins.
        /// </summary>
        AspAttribute GetAttribute(AspName name) {
            foreach (var attribute in items) {
                if (attribute.Name == name) {
                    return attribute;
                }
            }

            return null;
        }
    }
}

/*
 * Parses an element's style attribute value into name and value declarations held in a private
 * loader, and writes every change back to the owning attribute collection as a whole new style
 * value. Reads look up a declaration by name. Writes append, replace or cut text in the private
 * loader and then call the parent's Add for the style attribute. When that attribute already
 * exists, this call drops the parent's cached copy of this collection.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SelleZo.Sequence.Forms.Design.Asp {
    internal class AspCssStyleAttributeCollection {
        static readonly Regex styleRegex;
        AspAttributeCollection parent;
        AspLoader loader;
        IList<AspCssStyleAttribute> items;

        /// <summary>
        /// The pattern is anchored at the start with \G and at the end with $, and repeats a
        /// name-colon-value group. With ExplicitCapture only the two named groups capture, and each
        /// repetition adds one capture to each, so their captures pair up by index.
        /// </summary>
        static AspCssStyleAttributeCollection() {
            styleRegex = new Regex("\\G"
                                 + "(\\s*(;\\s*)*"
                                 + "(?<stylename>[^:]+?)"
                                 + "\\s*:"
                                 + "\\s*(?<styleval>[^;]*))*"
                                 + "\\s*(;\\s*)*$", RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        }

        internal AspCssStyleAttributeCollection(AspAttributeCollection parent) {
            this.parent = parent;
            // The text comes from the decoded, unquoted attribute value; a missing style attribute
            // gives an empty loader.
            string content = parent[(AspName)"style"];
            loader = new AspLoader(content ?? string.Empty);
            items = new List<AspCssStyleAttribute>();

            Init();
        }

        internal string this[AspName name] {
            get {
                AspCssStyleAttribute cssStyleAttribute = GetAttribute(name);
                return cssStyleAttribute != null ? cssStyleAttribute.Value : null;
            }
            set {
                Add(name.ToString(), value);
            }
        }

        private void Init() {
            string text = loader.Content.ToString();

            if (text.Length == 0) {
                return;
            }

            // Example: "color: red; width:1px" yields names color and width and values red and
            // 1px. An empty value capture, as in "color:;", gives a declaration with no value
            // fragment.
            Match match = styleRegex.Match(text, 0);
            if (match.Success) {
                CaptureCollection stylenameCaptures = match.Groups["stylename"].Captures;
                CaptureCollection stylevalCaptures = match.Groups["styleval"].Captures;

                for (int i = 0; i < stylenameCaptures.Count; i++) {
                    Capture stylenameCapture = stylenameCaptures[i];
                    Capture stylevalCapture = stylevalCaptures[i];

                    AspTextFragment stylename = loader.CreateFragment(stylenameCapture.Index, stylenameCapture.Length);
                    AspTextFragment styleval = null;
                    if (stylevalCapture.Length > 0) {
                        styleval = loader.CreateFragment(stylevalCapture.Index, stylevalCapture.Length);
                    }

                    var cssAttribute = new AspCssStyleAttribute(new AspName(stylename), styleval == null ? null : new AspValue(styleval));
                    items.Add(cssAttribute);
                }
            }
        }

        private AspCssStyleAttribute GetAttribute(AspName name) {
            foreach (var attribute in items) {
                if (attribute.Name == name) {
                    return attribute;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing without a parent collection; an absent name set to null or empty is
        /// ignored.
        /// </summary>
        private void Add(string name, string value) {
            if (parent == null) {
                return;
            }
            string text = loader.Content.ToString();

            AspCssStyleAttribute attribute = GetAttribute((AspName)name);

            if (attribute == null) {
                if (string.IsNullOrEmpty(value)) {
                    return;
                }

                // Example: for the text color:red, a ';' is added at 9 and width:1px; goes in at
                // 10. The name fragment then starts at 10 with length 5, and the value starts at
                // 16 with length 3.
                string insertText = name + ":" + value + ";";

                int insertOffset = text.Length;
                if (text.Length > 0 && !text.Trim().EndsWith(";")) {
                    loader.Insert(insertOffset, ";");
                    ++insertOffset;
                }

                loader.Insert(insertOffset, insertText);

                AspName attrName = new AspName(loader.CreateFragment(insertOffset, name.Length));
                AspValue attrValue = new AspValue(loader.CreateFragment(insertOffset + name.Length + 1, value.Length));
                attribute = new AspCssStyleAttribute(attrName, attrValue);
                RegisterAttribute(attribute);
                items.Add(attribute);
            } else {
                if (value == null && attribute.Value == null) {
                    return;
                }

                if (value == null && attribute.Value != null) {
                    UnregisterAttribute(attribute);

                    // Walks from the value's last character to the following ';', then removes
                    // from the name through that ';'. In color:red;width:1px;, removing color cuts
                    // the first 10 characters.
                    int insertOffset = attribute.ValueFragment.End.Offset;
                    while (text.Length > insertOffset + 1
                        && loader.GetText(insertOffset, 1)[0] != ';') {
                        ++insertOffset;
                    }

                    int length = insertOffset - attribute.NameFragment.Start.Offset + 1;
                    loader.Remove(attribute.NameFragment.Start.Offset, length);
                    items.Remove(attribute);
                } else {
                    int insertOffset;

                    // An existing value is cut out, and the new one goes in where the old one
                    // started.
                    if (attribute.Value != null) {
                        insertOffset = attribute.ValueFragment.Start.Offset;
                        loader.Remove(attribute.ValueFragment);
                    } else {
                        // A name with no value gets ":" added after it, unless it already has
                        // one, before the new value is inserted.
                        insertOffset = attribute.NameFragment.End.Offset;
                        while (insertOffset < text.Length
                                && loader.GetText(insertOffset, 1)[0] != ';'
                                && loader.GetText(insertOffset, 1)[0] != ':') {
                            ++insertOffset;
                        }

                        if (insertOffset == text.Length || loader.GetText(insertOffset, 1) != ":") {
                            loader.Insert(insertOffset, ":");
                            if (insertOffset < text.Length) {
                                ++insertOffset;
                            }
                        } else {
                            ++insertOffset;
                        }
                    }

                    // The new value fragment is registered, like the fragments of appended
                    // declarations.
                    attribute.ValueFragment = loader.Insert(insertOffset, value);
                    attribute.ValueFragment.Register();
                }
            }
            OnAttributeChanged(attribute);
        }

        private void RegisterAttribute(AspCssStyleAttribute attr) {
            attr.NameFragment.Register();
            if (attr.ValueFragment != null) {
                attr.ValueFragment.Register();
            }
        }

        private void UnregisterAttribute(AspCssStyleAttribute attr) {
            attr.NameFragment.Unregister();
            if (attr.ValueFragment != null) {
                attr.ValueFragment.Unregister();
            }
        }

        /// <summary>
        /// An empty style text is sent as null, which removes the style attribute; any other text
        /// is quoted and encoded by the parent.
        /// </summary>
        private void OnAttributeChanged(AspCssStyleAttribute attr) {
            string text = loader.Content.ToString();
            parent.Add("style", text.Length > 0 ? text : null);
        }
    }
}

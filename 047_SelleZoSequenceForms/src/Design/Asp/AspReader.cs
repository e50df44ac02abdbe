/*
 * Tokenizes ASP.NET markup one node at a time, pull style. Each Read call tries a fixed chain of
 * regex-based readers at the current position. The first reader that matches records the node
 * type, its text fragment and the new position through UpdateState. Positions are kept relative to
 * the local text and converted to loader-wide offsets by CreateFragment, so a reader over a
 * fragment yields fragments of the whole document. Callers inspect NodeType, Name, Attributes and
 * Fragment between reads, and ReadOuterContent consumes a whole element up to its matching end
 * tag. AspTextNode and AspValue are small holders for parsed text nodes and attribute values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.RegularExpressions;


namespace SelleZo.Sequence.Forms.Design.Asp
{
    /// <summary>
    /// Per-node state (nodeType, name, attributes, fragment, match) describes only the most recent
    /// node, and each Read overwrites it.
    /// </summary>
    internal class AspReader
    {
        // Regular expressions used while reading text, each one matches on a
        // prefix of some type of ASP.NET tag.
        // Matched text is not used, only the length of the matched fragment.
        private static readonly Regex aspCodeRegex = new AspCodeRegex();
        private static readonly Regex aspExprRegex = new AspExprRegex();
        private static readonly Regex commentRegex = new CommentRegex();
        private static readonly Regex databindExprRegex = new DatabindExprRegex();
        private static readonly Regex directiveRegex = new DirectiveRegex();
        private static readonly Regex includeRegex = new IncludeRegex();
        private static readonly Regex tagRegex = new TagRegex();
        private static readonly Regex endtagRegex = new EndTagRegex();
        private static readonly Regex textRegex = new TextRegex();


        private AspLoader loader;
        /// <summary>
        /// Text being scanned: the initial fragment's text, or the loader's whole content when no
        /// fragment was given.
        /// </summary>
        private string text;
        /// <summary>
        /// Index in text of the next unread character. Read stops once it reaches textLength.
        /// </summary>
        private int textPos;
        private int textLength;
        /// <summary>
        /// Loader-wide offset of text's first character. CreateFragment adds it to every local
        /// index.
        /// </summary>
        private int offset;

        private AspTextFragment initialFragment;

        /// <summary>
        /// Set after a script start tag. While it is set, only text and end tags are recognized, so
        /// script bodies are not parsed as markup.
        /// </summary>
        private bool inScriptBlock;
        /// <summary>
        /// Match of the current node. Attributes are parsed lazily from its groups, so it must not
        /// be replaced before they are read.
        /// </summary>
        private Match match;
        /// <summary>
        /// Set when no reader matched. The next ReadText then takes the '&lt;' at the current
        /// position as one character of text, so parsing moves on.
        /// </summary>
        private bool unrecognizedTag;

        private AspNodeType nodeType;
        private bool isEmptyElement;
        private AspName name;
        private AspAttributeCollection attributes;
        private AspTextFragment fragment;
        /// <summary>
        /// Every directive registered since Reset, in document order, including those found inside
        /// elements consumed by ReadOuterContent.
        /// </summary>
        private IList<AspDirective> directives;
        /// <summary>
        /// Cached last index of '&gt;' in text. Zero means not yet computed.
        /// </summary>
        private int lastGTIndex;

        private AspReader(AspLoader loader, AspTextFragment fragment)
        {
            this.loader = loader;
            initialFragment = fragment;
            Reset();
        }

        internal AspNodeType NodeType
        {
            get { return nodeType; }
        }

        internal bool IsEmptyElement
        {
            get { return isEmptyElement; }
        }

        internal AspName Name
        {
            get { return name; }
        }

        internal string Prefix
        {
            get
            {
                if (name != null)
                {
                    return name.Prefix;
                }
                return null;
            }
        }

        internal string LocalName
        {
            get
            {
                if (name != null)
                {
                    return name.LocalName;
                }
                return null;
            }
        }

        internal int AttributeCount
        {
            get
            {
                if (attributes != null)
                {
                    return attributes.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Attributes are parsed on first access, and only for directives and elements. Other node
        /// types get null. Because they come from match, they must be read before the next Read.
        /// </summary>
        internal AspAttributeCollection Attributes
        {
            get
            {
                if (attributes == null)
                {
                    if (nodeType == AspNodeType.Directive ||
                        nodeType == AspNodeType.Element)
                    {
                        ReadAttributes();
                    }
                }

                return attributes;
            }
        }

        internal AspTextFragment Fragment
        {
            get { return fragment; }
        }

        internal IEnumerable<AspDirective> Directives
        {
            get { return directives; }
        }

        /// <summary>
        /// Lets ReadTag reject an element start when no '&gt;' appears after the current position.
        /// A result of -1 (no '&gt;' at all) is cached like any other index.
        /// </summary>
        private int LastGTIndex
        {
            get
            {
                if (lastGTIndex == 0)
                {
                    lastGTIndex = text.LastIndexOf('>');
                }
                return lastGTIndex;
            }
        }

        /////////////////////////////////////////////////////////////////////
        //

        internal bool Read()
        {
            // At the end of the text Read returns false. Otherwise it returns true even when no
            // reader matched.
            if (textPos >= textLength)
                return false;

            OnBeforeRead();

            // The first reader that succeeds ends the chain, so this order decides which node type
            // wins when several patterns could match at the same position.
            if (
                !ReadText() &&
                !ReadDirective() &&
                !ReadInclude() &&
                !ReadComment() &&
                !ReadCodeExpression() &&
                !ReadDataBindingExpression() &&
                !ReadCode() &&
                !ReadTag() &&
                !ReadEndTag()
                )
            {
                // Nothing was consumed and NodeType stays None. The flag makes the next Read emit
                // the '<' as text.
                unrecognizedTag = true;
            }

            return true;
        }

        /// <summary>
        /// Must be called while positioned on an element. A self-closing element yields its own
        /// fragment. Otherwise the method reads forward, counting nested open tags of the same name
        /// so the matching end tag is found. For example, in &lt;a&gt;&lt;a&gt;&lt;/a&gt;&lt;/a&gt;
        /// the inner start raises balance to 1, the first &lt;/a&gt; lowers it to 0, and the second
        /// &lt;/a&gt; closes the outer element. The start element's attributes are fetched first
        /// because the scan replaces match.
        /// </summary>
        internal AspTextFragment ReadOuterContent(out IList<AspDirective> directives)
        {
            directives = null;

            AspTextFragment outerFragment = null;
            bool emptyElement = this.IsEmptyElement;
            AspAttributeCollection attrs = Attributes;

            if (IsEmptyElement)
            {
                outerFragment = Fragment;
            }
            else
            {
                int startPosition = match.Index;
                AspName elementName = Name;
                int balance = 0;
                int directivesCount = this.directives.Count;

                while (Read())
                {
                    if (nodeType == AspNodeType.EndElement && elementName == Name)
                    {
                        if (balance == 0)
                        {
                            // fragment.End.Offset is loader-wide and startPosition is local, so
                            // offset is subtracted, and one is added because End is inclusive.
                            // With offset 100, start 5 and end at 130, the length is 26, and
                            // CreateFragment maps the start to 105.
                            outerFragment = CreateFragment(startPosition, fragment.End.Offset - startPosition - offset + 1);
                            break;
                        }
                        balance--;
                    }
                    if (nodeType == AspNodeType.Element && elementName == Name && !isEmptyElement)
                    {
                        balance++;
                    }
                }

                if (outerFragment == null)
                {
                    // Reaching the end of the text without the closing tag throws, naming the
                    // missing tag.
                    throw new Exception("Unexpected end of file looking for </" + elementName.ToString() + "> tag.");
                }

                // Directives met inside the element are also returned separately, last one first.
                // They stay in the reader's own list as well.
                if (this.directives.Count > directivesCount)
                {
                    directives = new List<AspDirective>();
                    for (int i = this.directives.Count - 1; i >= directivesCount; i--)
                    {
                        directives.Add(this.directives[i]);
                    }
                }
            }

            // Restores the start element's empty flag and attributes. NodeType, Name and Fragment
            // remain those of the end tag just read.
            isEmptyElement = emptyElement;
            attributes = attrs;

            return outerFragment;
        }

        /////////////////////////////////////////////////////////////////////
        //

        internal static AspReader Create(AspLoader loader)
        {
            return Create(loader, null);
        }

        internal static AspReader Create(AspLoader loader, AspTextFragment fragment)
        {
            return new AspReader(loader, fragment);
        }

        internal string GetText(AspTextFragment fragment)
        {
            return loader.GetText(fragment);
        }

        /////////////////////////////////////////////////////////////////////
        //

        private void Reset()
        {
            // For a fragment, offset is set to the fragment's start so local indices map back into
            // the full content.
            if (initialFragment != null)
            {
                text = loader.GetText(initialFragment);
                offset = initialFragment.Start.Offset;
            }
            else
            {
                text = loader.Content.ToString();
                offset = 0;
            }

            textPos = 0;
            textLength = text.Length;

            lastGTIndex = 0;
            inScriptBlock = false;

            unrecognizedTag = false;

            nodeType = AspNodeType.None;
            isEmptyElement = false;
            name = null;

            directives = new List<AspDirective>();
        }

        /// <summary>
        /// Clears per-node state before each read. fragment and match are left in place until a
        /// reader replaces them.
        /// </summary>
        private void OnBeforeRead()
        {
            nodeType = AspNodeType.None;
            isEmptyElement = false;
            name = null;
            attributes = null;
        }

        /////////////////////////////////////////////////////////////////////
        // The following methods return true if a match was found,
        // and call UpdateState with the correct node type.
        //

        private bool ReadText()
        {
            // extraAmount is 0 for ordinary text, 1 to force a '<' left by an unrecognized tag
            // into the text, and -1 to skip text reading when a '<' may start a tag.
            int extraAmount = 0;
            if (text[textPos] == '<')
            {
                if (unrecognizedTag)
                {
                    extraAmount = 1;
                    unrecognizedTag = false;
                }
                else
                {
                    extraAmount = -1;
                }
            }

            if (extraAmount >= 0)
            {
                // With extraAmount 1 the text match starts after the '<', and the fragment is
                // widened back by one character to include it.
                if ((match = textRegex.Match(text, textPos + extraAmount)).Success)
                {
                    UpdateState(
                        AspNodeType.Text,
                        CreateFragment(match.Index - extraAmount, match.Length + extraAmount),
                        match.Index + match.Length
                    );
                    return true;
                }
            }

            // If no text follows the forced '<', that single character becomes the text node.
            if (extraAmount > 0)
            {
                UpdateState(
                    AspNodeType.Text,
                    CreateFragment(textPos, extraAmount),
                    textPos + extraAmount
                );
                return true;
            }

            return false;
        }

        private bool ReadDirective()
        {
            if (inScriptBlock || !(match = directiveRegex.Match(text, textPos)).Success)
                return false;

            UpdateState(AspNodeType.Directive);
            return true;
        }

        private bool ReadInclude()
        {
            if (!inScriptBlock && (match = includeRegex.Match(text, textPos)).Success)
            {
                UpdateState(AspNodeType.Include);
                return true;
            }
            return false;
        }

        private bool ReadComment()
        {
            if (!inScriptBlock && (match = commentRegex.Match(text, textPos)).Success)
            {
                UpdateState(AspNodeType.Comment);
                return true;
            }
            return false;
        }

        private bool ReadCode()
        {
            if (!inScriptBlock && (match = aspCodeRegex.Match(text, textPos)).Success)
            {
                UpdateState(AspNodeType.Code);
                return true;
            }
            return false;
        }

        private bool ReadCodeExpression()
        {
            if (!inScriptBlock && (match = aspExprRegex.Match(text, textPos)).Success)
            {
                UpdateState(AspNodeType.CodeExpression);
                return true;
            }
            return false;
        }

        private bool ReadDataBindingExpression()
        {
            if (!inScriptBlock && (match = databindExprRegex.Match(text, textPos)).Success)
            {
                UpdateState(AspNodeType.DataBindingExpression);
                return true;
            }
            return false;
        }

        private bool ReadTag()
        {
            // Element starts are not recognized inside a script block or when no '>' lies beyond
            // the current position.
            if (inScriptBlock || LastGTIndex <= textPos || !(match = tagRegex.Match(text, textPos)).Success)
                return false;

            UpdateState(AspNodeType.Element);
            return true;
        }

        /// <summary>
        /// End tags are recognized even inside script blocks, so &lt;/script&gt; can end the block.
        /// </summary>
        private bool ReadEndTag()
        {
            if (!(match = endtagRegex.Match(text, textPos)).Success)
                return false;

            UpdateState(AspNodeType.EndElement);

            if (inScriptBlock && (AspName)"script" == Name)
                inScriptBlock = false;

            return true;
        }

        /// <summary>
        /// For a directive, the first attrname capture is the directive's name, already used as
        /// Name, so attribute reading starts at index 1. A value enclosed by matching double or
        /// single quotes keeps its quotes in the fragment. An unquoted empty value gives an
        /// attribute with a null value.
        /// </summary>
        private void ReadAttributes()
        {
            attributes = new AspAttributeCollection();

            var attrNameCaptures = match.Groups["attrname"].Captures;
            var attrValCaptures = match.Groups["attrval"].Captures;

            for (int i = (nodeType == AspNodeType.Directive) ? 1 : 0; i < attrNameCaptures.Count; i++)
            {
                Capture nameCapture = attrNameCaptures[i];
                Capture valCapture = attrValCaptures[i];

                AspTextFragment nameFragment = CreateFragment(nameCapture.Index, nameCapture.Length);

                AspTextFragment valFragment = null;

                char leftDelim = text[valCapture.Index - 1];
                char rightDelim = text[valCapture.Index + valCapture.Length];

                if ((leftDelim == '"' && rightDelim == '"') ||
                    (leftDelim == '\'' && rightDelim == '\''))
                {
                    valFragment = CreateFragment(valCapture.Index - 1, valCapture.Length + 2);
                }
                else if (valCapture.Length > 0)
                {
                    valFragment = CreateFragment(valCapture.Index, valCapture.Length);
                }

                AspAttribute attribute = new AspAttribute(
                    new AspName(nameFragment),
                    (valFragment == null) ? null : new AspValue(valFragment)
                    );

                attributes.Add(attribute);
            }
        }

        /////////////////////////////////////////////////////////////////////
        //

        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands",
            Justification = "The ASP.NET team has reviewed this and they believe this is safe.")]
        private AspTextFragment CreateFragment(int position, int length)
        {
            return loader.CreateFragment(position + offset, length);
        }

        /// <summary>
        /// For a directive, the name comes from the first attrname capture, and the directive is
        /// registered with its attributes, which are parsed here. A directive with no name capture
        /// gets no name and is not registered.
        /// </summary>
        private void UpdateState(AspNodeType nodeType)
        {
            UpdateState(
                nodeType,
                CreateFragment(match.Index, match.Length),
                match.Index + match.Length
            );

            if (nodeType == AspNodeType.Directive)
            {
                var attrNameCaptures = match.Groups["attrname"].Captures;
                if (attrNameCaptures.Count > 0)
                {
                    Capture nameCapture = attrNameCaptures[0];
                    name = new AspName(CreateFragment(nameCapture.Index, nameCapture.Length));
                    directives.Add(new AspDirective(Name, Attributes, Fragment));
                }
            }
            else if (nodeType == AspNodeType.Element ||
                     nodeType == AspNodeType.EndElement)
            {
                Capture nameCapture = match.Groups["tagname"];

                if (nameCapture != null)
                {
                    name = new AspName(CreateFragment(nameCapture.Index, nameCapture.Length));

                    // A script start tag enters script mode, and a script end tag leaves it.
                    if ((AspName)"script" == name)
                    {
                        inScriptBlock = (nodeType == AspNodeType.Element);
                    }
                }

                if (nodeType == AspNodeType.Element)
                {
                    // A successful "empty" group marks a self-closing tag, which ReadOuterContent
                    // returns without scanning further.
                    isEmptyElement = match.Groups["empty"].Success;
                }
            }
        }

        /// <summary>
        /// Stores the node and moves textPos to the end of its text, which is where the next Read
        /// begins.
        /// </summary>
        private void UpdateState(AspNodeType nodeType, AspTextFragment fragment, int textPos)
        {
            this.nodeType = nodeType;
            this.fragment = fragment;
            this.textPos = textPos;
        }
    }

    /// <summary>
    /// Node whose type is fixed at construction, for markup kept as raw text without further
    /// parsing.
    /// </summary>
    internal class AspTextNode : AspNode
    {
        private AspNodeType nodeType;

        internal AspTextNode(AspNodeType nodeType, AspTextFragment content)
            : base(content)
        {
            this.nodeType = nodeType;
        }

        internal override AspNodeType NodeType
        {
            get { return nodeType; }
        }
    }

    /// <summary>
    /// Attribute value. When the value was quoted, its fragment includes the quote characters.
    /// </summary>
    internal class AspValue
    {
        private AspTextFragment content;

        internal AspValue(AspTextFragment content)
        {
            this.content = content;
        }

        internal AspTextFragment Content
        {
            get { return content; }
        }

        public override string ToString()
        {
            return content.ToString();
        }
    }
}

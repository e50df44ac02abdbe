/*
 * Each class is a Regex subclass whose parameterless constructor fixes its pattern and options, so
 * a caller only needs to create one. Because every pattern starts with \G, a match must begin
 * exactly at the start index passed to Match; Singleline lets '.' cross line breaks inside a
 * block.
 */
using System.Text.RegularExpressions;

namespace SelleZo.Sequence.Forms.Design.Asp
{
    // The expressions the reader matches ASP.NET markup with: those of the framework's
    // System.Web.RegularExpressions (the page parser's own), written out here because Mono's
    // System.Web.RegularExpressions assembly holds none of them. Each matches at the position it
    // is given (\G), over several lines.

    internal sealed class AspCodeRegex : Regex
    {
        /// <summary>
        /// The (?!@) lookahead keeps directives out. The pattern would also match &lt;%=, &lt;%#
        /// and &lt;%-- blocks, since none of them starts with @. The lazy .*? ends the match at the
        /// first %&gt;.
        /// </summary>
        internal AspCodeRegex() : base(@"\G<%(?!@)(?<code>.*?)%>", RegexOptions.Multiline | RegexOptions.Singleline) { }
    }

    internal sealed class AspExprRegex : Regex
    {
        internal AspExprRegex() : base(@"\G<%\s*?=(?<code>.*?)?%>", RegexOptions.Multiline | RegexOptions.Singleline) { }
    }

    internal sealed class CommentRegex : Regex
    {
        /// <summary>
        /// Each loop pass eats a run of non-dashes and one dash, lazily, until -%&gt; follows. For
        /// "&lt;%-- a --%&gt;", one pass takes " a -" and -%&gt; closes the comment.
        /// </summary>
        internal CommentRegex() : base(@"\G<%--(([^-]*)-)*?-%>", RegexOptions.Multiline | RegexOptions.Singleline) { }
    }

    internal sealed class DatabindExprRegex : Regex
    {
        internal DatabindExprRegex() : base(@"\G<%#(?<encode>:)?(?<code>.*?)?%>", RegexOptions.Multiline | RegexOptions.Singleline) { }
    }

    internal sealed class DirectiveRegex : Regex
    {
        /// <summary>
        /// An attribute name must be followed by a non-word character, and its value may be
        /// double-quoted, single-quoted, bare or absent. In &lt;%@ Page Language="C#" %&gt;, Page
        /// gets an empty equal and attrval, and Language gets attrval C#.
        /// </summary>
        internal DirectiveRegex() : base(@"\G<%\s*@(\s*(?<attrname>\w[\w:]*(?=\W))(\s*(?<equal>=)\s*""(?<attrval>[^""]*)""|\s*(?<equal>=)\s*'(?<attrval>[^']*)'|\s*(?<equal>=)\s*(?<attrval>[^\s""'%>]*)|(?<equal>)(?<attrval>\s*?)))*\s*?%>", RegexOptions.Multiline | RegexOptions.Singleline) { }
    }

    internal sealed class IncludeRegex : Regex
    {
        /// <summary>
        /// The include keyword is matched case-insensitively, and the quotes around the file name
        /// are optional.
        /// </summary>
        internal IncludeRegex() : base(@"\G<!--\s*#(?i:include)\s*(?<pathtype>[\w]+)\s*=\s*[""']?(?<filename>[^\""']*?)[""']?\s*-->", RegexOptions.Multiline | RegexOptions.Singleline) { }
    }

    internal sealed class TagRegex : Regex
    {
        /// <summary>
        /// An attribute value may also be a whole &lt;%# ... %&gt; expression, and the empty group
        /// captures a closing slash.
        /// </summary>
        internal TagRegex() : base(@"\G<(?<tagname>[\w:\.]+)(\s+(?<attrname>\w[-\w:]*)(\s*=\s*""(?<attrval>[^""]*)""|\s*=\s*'(?<attrval>[^']*)'|\s*=\s*(?<attrval><%#.*?%>)|\s*=\s*(?<attrval>[^\s=/>]*)|(?<attrval>\s*?)))*\s*(?<empty>/)?>", RegexOptions.Multiline | RegexOptions.Singleline) { }
    }

    internal sealed class EndTagRegex : Regex
    {
        internal EndTagRegex() : base(@"\G</(?<tagname>[\w:\.]+)\s*>", RegexOptions.Multiline | RegexOptions.Singleline) { }
    }

    internal sealed class TextRegex : Regex
    {
        /// <summary>
        /// Matches at least one character, stopping before the next '&lt;' or at the end of the
        /// input.
        /// </summary>
        internal TextRegex() : base(@"\G[^<]+", RegexOptions.Multiline | RegexOptions.Singleline) { }
    }
}

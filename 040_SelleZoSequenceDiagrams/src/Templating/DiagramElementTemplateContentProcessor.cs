/*
 * Fills dollar-delimited tokens in diagram element template text, typically XML, read from a file
 * or passed in as a string. Each match is stripped of its dollar signs and then resolved in order.
 * Built-in tokens come first: element type, name, style, overlay, size and GUIDs. Context
 * parameters keyed by the bare name come next, and anything else is left as written. Names and
 * style or overlay names are XML-escaped before insertion. The per-instance guids array makes
 * $guid1$ to $guid10$ stable across all content processed by one processor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Diagrams.Templating
{
    class DiagramElementTemplateContentProcessor
    {
        private delegate string MatchEvaluatorDelegate(DiagramElementTemplateContentProcessor processor, Match match);

        #region Static

        static readonly Regex templateRegex;
        static Dictionary<string, MatchEvaluatorDelegate> buildInMatchEvaluatorCallbacks;

        static DiagramElementTemplateContentProcessor()
        {
            // Matches a dollar-delimited run of letters and digits, ignoring case; "$$" also
            // matches.
            templateRegex = new Regex(@"\$[A-Z0-9]*\$", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);
            // Keys have no dollar signs because MatchEvaluatorCallback strips them with
            // NormalizeParameterName before the lookup, and matching ignores case.
            buildInMatchEvaluatorCallbacks = new Dictionary<string, MatchEvaluatorDelegate>(StringComparer.OrdinalIgnoreCase);
            buildInMatchEvaluatorCallbacks[@"diagramelementtype"] = DiagramElementTypeCallback;
            buildInMatchEvaluatorCallbacks[@"diagramelementname"] = DiagramElementNameCallback;
            buildInMatchEvaluatorCallbacks[@"diagramelementstylename"] = DiagramElementStyleNameCallback;
            buildInMatchEvaluatorCallbacks[@"diagramelementoverlayname"] = DiagramElementOverlayNameCallback;
            buildInMatchEvaluatorCallbacks[@"diagramelementwidth"] = DiagramElementWidthCallback;
            buildInMatchEvaluatorCallbacks[@"diagramelementheight"] = DiagramElementHeightCallback;
            // All ten numbered GUID tokens share one handler, which recovers the slot number from
            // the match text itself.
            buildInMatchEvaluatorCallbacks[@"guid1"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks[@"guid2"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks[@"guid3"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks[@"guid4"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks[@"guid5"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks[@"guid6"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks[@"guid7"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks[@"guid8"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks[@"guid9"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks[@"guid10"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks[@"newguid"] = NewGuidCallback;
        }

        #endregion

        /// <summary>
        /// Slot n-1 holds the GUID for $guidn$. An empty slot means none has been generated yet,
        /// and it is filled lazily on first use.
        /// </summary>
        private Guid[] guids = new Guid[10];

        private DiagramElementTemplateBuilderContext context;
        private DiagramElementTemplateBuilder templateBuilder;

        internal DiagramElementTemplateContentProcessor(DiagramElementTemplateBuilderContext templateBuilderContext)
        {
            this.context = templateBuilderContext;
            this.templateBuilder = templateBuilderContext.Builder;
        }

        /// <summary>
        /// Returns null when the path is null or empty or the file does not exist; an existing
        /// empty file yields an empty string.
        /// </summary>
        internal string ProcessFileContent(string file)
        {
            string content;

            if (TryReadFileContent(file, out content))
            {
                return ProcessContent(content);
            }

            return null;
        }

        internal string ProcessContent(string content)
        {
            // Null or empty input is returned as is, so null is not turned into an empty string.
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            return templateRegex.Replace(content, MatchEvaluatorCallback);
        }

        private string MatchEvaluatorCallback(Match match)
        {
            string rawValue = match.Value;
            // For example "$Title$" becomes "Title", which is then looked up in the built-in table
            // and in context.Parameters.
            string value = NormalizeParameterName(match.Value);

            MatchEvaluatorDelegate buildInDelegate;

            if (buildInMatchEvaluatorCallbacks.TryGetValue(value, out buildInDelegate))
            {
                rawValue = buildInDelegate(this, match);
            }
            else if (context.Parameters.Contains(value))
            {
                // A parameter that exists but holds null produces an empty string instead of the
                // token.
                rawValue = null;

                object val = context.Parameters[value];
                if (val != null)
                {
                    if (val is string)
                    {
                        rawValue = (string)val;
                    }
                    else
                    {
                        object conversionValue;
                        // Non-string parameter values are converted with the invariant culture
                        // through TypeUtil, falling back to ToString when conversion fails.
                        if (TypeUtil.TryConvertValue(val, typeof(string), CultureInfo.InvariantCulture, out conversionValue))
                        {
                            rawValue = (string)conversionValue;
                        }
                        else
                        {
                            rawValue = val.ToString();
                        }
                    }
                }
            }

            // Unknown tokens still hold their original match text here and are returned unchanged.
            return rawValue ?? string.Empty;
        }

        private static string DiagramElementTypeCallback(DiagramElementTemplateContentProcessor processor, Match match)
        {
            // The assembly-qualified type name is inserted without XML escaping.
            return processor.templateBuilder.DiagramElementType.AssemblyQualifiedName;
        }

        private static string DiagramElementNameCallback(DiagramElementTemplateContentProcessor processor, Match match)
        {
            // The name comes from the context, not from the template builder used by the other
            // callbacks.
            return XmlEncode(processor.context.Name);
        }

        private static string DiagramElementStyleNameCallback(DiagramElementTemplateContentProcessor processor, Match match)
        {
            return XmlEncode(processor.templateBuilder.StyleName);
        }

        private static string DiagramElementOverlayNameCallback(DiagramElementTemplateContentProcessor processor, Match match)
        {
            return XmlEncode(processor.templateBuilder.OverlayName);
        }

        private static string DiagramElementHeightCallback(DiagramElementTemplateContentProcessor processor, Match match)
        {
            // Formatted with the current culture's default ToString.
            return processor.templateBuilder.Height.ToString();
        }

        private static string DiagramElementWidthCallback(DiagramElementTemplateContentProcessor processor, Match match)
        {
            return processor.templateBuilder.Width.ToString();
        }

        private static string GuidXCallback(DiagramElementTemplateContentProcessor processor, Match match)
        {
            Guid value = Guid.Empty;
            string matchValue = match.Value;

            int index;
            // The slot number sits between "$guid" (five characters) and the closing "$". For
            // "$guid10$" (length 8), Substring(5, 2) gives "10", so the index becomes 9.
            if (int.TryParse(matchValue.Substring(5, matchValue.Length - 6), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
            {
                index--;
                // Only guid1 to guid10 reach this handler, so the index normally falls within the
                // array. Any other index would yield a fresh, uncached GUID.
                if (index >= 0 && index < processor.guids.Length)
                {
                    value = processor.guids[index];
                    // The first occurrence of a slot creates its GUID, and later occurrences in
                    // the same or later content processed by this instance reuse it.
                    if (value == Guid.Empty)
                    {
                        value = Guid.NewGuid();
                        processor.guids[index] = value;
                    }
                }
                else
                {
                    value = Guid.NewGuid();
                }
            }

            // "N" formatting gives 32 hex digits without hyphens. A token whose number fails to
            // parse yields the empty GUID as zeros.
            return value.ToString("N");
        }

        private static string NewGuidCallback(DiagramElementTemplateContentProcessor processor, Match match)
        {
            // Unlike the numbered tokens, every $newguid$ occurrence gets a new value, formatted
            // with hyphens.
            Guid value = Guid.NewGuid();
            return value.ToString();
        }

        private static bool TryReadFileContent(string path, out string content)
        {
            content = null;

            if (!string.IsNullOrEmpty(path))
            {
                using (SecurityManager.RevertToSelf())
                {
                    if (File.Exists(path))
                    {
                        content = File.ReadAllText(path);
                        return true;
                    }
                }
            }
            return false;
        }

        private static string NormalizeParameterName(string name)
        {
            // Only names longer than two characters are trimmed, so "$$" stays "$$" while "$a$"
            // becomes "a".
            if (name.Length > 2)
            {
                if (name[0] == '$')
                {
                    name = name.Substring(1);
                }
                if (name[name.Length - 1] == '$')
                {
                    name = name.Substring(0, name.Length - 1);
                }
            }

            return name;
        }

        private static string XmlEncode(string s)
        {
            // Null maps to an empty string, so a missing name inserts nothing into the template.
            if (s == null)
            {
                return string.Empty;
            }

            if (s.Length == 0)
            {
                return s;
            }

            // Assigning InnerText and reading InnerXml lets XmlDocument escape markup characters
            // such as '<' and '&' into entity form.
            XmlDocument doc = new XmlDocument();
            XmlElement e = doc.CreateElement(@"root");
            e.InnerText = s;

            return e.InnerXml;
        }
    }
}

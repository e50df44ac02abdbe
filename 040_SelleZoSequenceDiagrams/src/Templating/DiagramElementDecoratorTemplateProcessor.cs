/*
 * Replaces dollar-delimited tokens in decorator template text with values from the element's
 * template builder or from the builder context's parameters. Text comes either from a
 * caller-supplied string or from a file, which is read inside a SecurityManager.RevertToSelf
 * scope. A single Regex.Replace pass calls MatchEvaluatorCallback for each token. That callback
 * checks a static table of built-in token handlers first, then the context parameters. Any token
 * found in neither is left in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;

using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Diagrams.Templating
{
    class DiagramElementDecoratorTemplateProcessor
    {
        private delegate string MatchEvaluatorDelegate(DiagramElementDecoratorTemplateProcessor processor, Match match);

        #region Static

        /// <summary>
        /// Matches a dollar-delimited run of letters and digits, ignoring case; "$$" also matches,
        /// with nothing between the signs.
        /// </summary>
        static readonly Regex templateRegex;
        static Dictionary<string, MatchEvaluatorDelegate> buildInMatchEvaluatorCallbacks;

        static DiagramElementDecoratorTemplateProcessor()
        {
            templateRegex = new Regex(@"\$[A-Z0-9]*\$", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);
            // Keys keep their dollar signs because the lookup uses the whole match text. With the
            // ignore-case comparer, "$DiagramElementName$" finds the same entry as the lowercase
            // key.
            buildInMatchEvaluatorCallbacks = new Dictionary<string, MatchEvaluatorDelegate>(StringComparer.OrdinalIgnoreCase);
            buildInMatchEvaluatorCallbacks[@"$diagramelementname$"] = DiagramElementNameCallback;
            buildInMatchEvaluatorCallbacks[@"$diagramelementstylename$"] = DiagramElementStyleNameCallback;
            buildInMatchEvaluatorCallbacks[@"$diagramelementoverlayname$"] = DiagramElementOverlayNameCallback;
            buildInMatchEvaluatorCallbacks[@"$diagramelementoverlayimage$"] = DiagramElementOverlayImageCallback;
        }

        #endregion

        private Guid[] guids = new Guid[10];

        private DiagramElementDecoratorTemplateBuilderContext context;
        private DiagramElementTemplateBuilder templateBuilder;

        internal DiagramElementDecoratorTemplateProcessor(DiagramElementDecoratorTemplateBuilderContext templateBuilderContext)
        {
            this.context = templateBuilderContext;
            this.templateBuilder = templateBuilderContext.Builder;
        }

        /// <summary>
        /// Returns null when the path is null or empty or the file does not exist, whereas an
        /// existing empty file yields an empty string.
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
            // Null or empty input is returned unchanged, so null stays null rather than becoming
            // an empty string.
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            return templateRegex.Replace(content, MatchEvaluatorCallback);
        }

        /// <summary>
        /// Built-in handlers take precedence over a context parameter registered under the same
        /// token text.
        /// </summary>
        private string MatchEvaluatorCallback(Match match)
        {
            string rawValue = match.Value;
            string value = match.Value;

            MatchEvaluatorDelegate buildInDelegate;

            if (buildInMatchEvaluatorCallbacks.TryGetValue(value, out buildInDelegate))
            {
                rawValue = buildInDelegate(this, match);
            }
            else if (context.Parameters.Contains(value))
            {
                // A parameter that exists but holds null produces an empty string, not the token
                // text.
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
                        // Non-string values are converted through TypeUtil with the invariant
                        // culture, and ToString is used only when that conversion fails.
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

            // rawValue still holds the match text for unknown tokens, so they pass through
            // untouched; only a null result from a handler or parameter becomes empty.
            return rawValue ?? string.Empty;
        }

        private static string DiagramElementNameCallback(DiagramElementDecoratorTemplateProcessor processor, Match match)
        {
            return processor.templateBuilder.Name;
        }

        private static string DiagramElementStyleNameCallback(DiagramElementDecoratorTemplateProcessor processor, Match match)
        {
            return processor.templateBuilder.StyleName;
        }

        private static string DiagramElementOverlayNameCallback(DiagramElementDecoratorTemplateProcessor processor, Match match)
        {
            return processor.templateBuilder.OverlayName;
        }

        private static string DiagramElementOverlayImageCallback(DiagramElementDecoratorTemplateProcessor processor, Match match)
        {
            // Converts an application-relative path such as "~/images/a.png" into a path rooted at
            // the application's virtual root.
            return VirtualPathUtility.ToAbsolute(processor.templateBuilder.OverlayImagePath);
        }

        private static bool TryReadFileContent(string path, out string content)
        {
            content = null;

            if (!string.IsNullOrEmpty(path))
            {
                // The existence check and the read both run inside the scope returned by
                // RevertToSelf, which is disposed before the method returns.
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
    }
}

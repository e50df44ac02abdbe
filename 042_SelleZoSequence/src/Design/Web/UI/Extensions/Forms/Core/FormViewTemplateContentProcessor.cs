/*
 * Expands $name$ placeholders in template text. Each run of letters and digits between two dollar
 * signs is looked up first among the built-in tokens (form, view and query names, numbered and
 * fresh GUIDs) and then in the builder's parameters. A token found nowhere stays as written; a
 * found token whose value is null becomes empty. One instance lives for a single Build, so the
 * cached query name and numbered GUIDs are shared across every file expanded in that build.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core
{
    class FormViewTemplateContentProcessor
    {
        /// <summary>
        /// The built-in callbacks are static and receive the processor explicitly, so one shared
        /// table serves every instance.
        /// </summary>
        delegate string MatchEvaluatorDelegate(FormViewTemplateContentProcessor processor, Match match);

        /// <summary>
        /// A match may be "$$"; NormalizeParameterName keeps it whole, so it is looked up as "$$".
        /// </summary>
        const string patternBase = @"\$[A-Z0-9]*\$";
        static readonly Regex templateRegex = new Regex(patternBase, RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

        static Dictionary<string, MatchEvaluatorDelegate> buildInMatchEvaluatorCallbacks; //Voluntary case insensitive, there can be some incidence of 'WORD' capital 
        static FormViewTemplateContentProcessor()
        {
            // All ten numbered keys share one callback, which reads the number from the matched
            // text.
            buildInMatchEvaluatorCallbacks = new Dictionary<string, MatchEvaluatorDelegate>(StringComparer.OrdinalIgnoreCase);
            buildInMatchEvaluatorCallbacks["formname"] = FormNameCallback;
            buildInMatchEvaluatorCallbacks["viewname"] = ViewNameCallback;
            buildInMatchEvaluatorCallbacks["queryname"] = QueryNameCallback;
            buildInMatchEvaluatorCallbacks["guid1"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks["guid2"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks["guid3"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks["guid4"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks["guid5"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks["guid6"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks["guid7"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks["guid8"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks["guid9"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks["guid10"] = GuidXCallback;
            buildInMatchEvaluatorCallbacks["newguid"] = NewGuidCallback;
        }

        /// <summary>
        /// Slots for $guid1$ to $guid10$, each empty until first used.
        /// </summary>
        Guid[] guids = new Guid[10];
        FormViewTemplateBuilderContext context;
        FormViewTemplateBuilder templateBuilder;
        string queryName;

        internal FormViewTemplateContentProcessor(FormViewTemplateBuilder templateBuilder)
        {
            this.templateBuilder = templateBuilder;
            // The builder must already have its context assigned, because it is read here.
            this.context = templateBuilder.Context;
        }

        /// <summary>
        /// Returns null when the path is empty or the file does not exist, so callers can tell a
        /// missing file from empty content.
        /// </summary>
        internal string ProcessFileContent(string file)
        {
            string content;
            if (TryReadFileContent(file, out content))
            {
                return this.ProcessContent(content);
            }
            else
            {
                return null;
            }
        }

        internal string ProcessContent(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }
            return templateRegex.Replace(content, this.MatchEvaluatorCallback);
        }

        string MatchEvaluatorCallback(Match match)
        {
            string value = match.Value;
            string key = NormalizeParameterName(match.Value);
            var callback = default(MatchEvaluatorDelegate);
            // A built-in token takes precedence over a parameter with the same name.
            if (buildInMatchEvaluatorCallbacks.TryGetValue(key, out callback))
            {
                value = callback(this, match);
            }
            else if (this.templateBuilder.Parameters.Contains(key))
            {
                value = null;
                object parameterValue = this.templateBuilder.Parameters[key];
                if (parameterValue != null)
                {
                    if (parameterValue is string)
                    {
                        value = (string)parameterValue;
                    }
                    else
                    {
                        object newPropertyValue;
                        // Non-string values are converted with the invariant culture, so the
                        // result does not depend on the current culture; ToString is the fallback
                        // when conversion fails.
                        if (TypeUtil.TryConvertValue(parameterValue, typeof(string), CultureInfo.InvariantCulture, out newPropertyValue))
                        {
                            value = (string)newPropertyValue;
                        }
                        else
                        {
                            value = parameterValue.ToString();
                        }
                    }
                }
            }

            return value ?? string.Empty;
        }

        static string FormNameCallback(FormViewTemplateContentProcessor processor, Match match)
        {
            return processor.context.FormDefinition.Name;
        }

        static string ViewNameCallback(FormViewTemplateContentProcessor processor, Match match)
        {
            return processor.context.ViewName;
        }

        static string QueryNameCallback(FormViewTemplateContentProcessor processor, Match match)
        {
            // Computed once per processor and cached. A view name that is not a valid query name
            // is replaced by a name created from the container alone; otherwise the view name is
            // passed to CreateValidQueryName together with the container.
            if (string.IsNullOrEmpty(processor.queryName))
            {
                string viewName = processor.context.ViewName;
                if (!DesigntimeEntityModelHelper.IsValidEntityQueryName(viewName))
                {
                    viewName = DesigntimeEntityModelHelper.CreateValidQueryName(processor.context.DesignTimeEntityModelFactory.Builder.Container);
                }
                else
                {
                    viewName = DesigntimeEntityModelHelper.CreateValidQueryName(viewName, processor.context.DesignTimeEntityModelFactory.Builder.Container);
                }

                processor.queryName = viewName;
            }

            return processor.queryName;
        }

        static string GuidXCallback(FormViewTemplateContentProcessor processor, Match match)
        {
            Guid guid = Guid.Empty;
            string number = match.Value;

            int id;
            // Strips "$guid" and the closing "$": for "$GUID3$" (length 7), Substring(5, 1) yields
            // "3", id becomes 2, and slot guids[2] is reused or filled, so repeated $guid3$ tokens
            // get the same value. A number that cannot be parsed leaves Guid.Empty.
            bool parsed = int.TryParse(number.Substring(5, number.Length - 6), NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
            if (parsed)
            {
                id--;
                if (id >= 0 && id < processor.guids.Length)
                {
                    guid = processor.guids[id];
                    if (guid == Guid.Empty)
                    {
                        guid = Guid.NewGuid();
                        processor.guids[id] = guid;
                    }
                }
                else
                {
                    guid = Guid.NewGuid();
                }
            }

            // Format "N" gives 32 hex digits without hyphens or braces.
            return guid.ToString("N");
        }

        static string NewGuidCallback(FormViewTemplateContentProcessor processor, Match match)
        {
            // Unlike the numbered tokens, each $newguid$ occurrence gets its own value.
            return Guid.NewGuid().ToString("N");
        }

        static bool TryReadFileContent(string path, out string content)
        {
            content = null;
            if (!string.IsNullOrEmpty(path))
            {
                // The existence check and the read both happen inside the scope from
                // SecurityManager.RevertToSelf, which is disposed before returning.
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

        static string NormalizeParameterName(string name)
        {
            // Strips one leading and one trailing "$" only for names longer than two characters:
            // "$formname$" becomes "formname", while "$$" stays as is.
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

    }
}

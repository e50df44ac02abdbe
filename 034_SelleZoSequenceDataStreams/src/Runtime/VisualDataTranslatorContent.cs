using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents the base class for the visualization data translators used to serialize the data translator object.
    /// </summary>
    public class VisualDataTranslatorContent
    {
        private string GetParametersString(IDictionary<string, object> queryParameters)
        {
            // Joins pairs as key=value with "&" between them, in dictionary order. For example,
            // {a:1, b:2} gives "a=1&b=2". Keys and values are not URL-encoded, and a null value
            // throws on ToString.
            return queryParameters.Aggregate(new StringBuilder(), (sb, kv) => sb.AppendFormat("{0}{1}={2}", (sb.Length > 0 ? "&" : string.Empty), kv.Key, kv.Value.ToString())).ToString();
        }

        /// <summary>
        /// Composes a UR combining all the selected parameters.
        /// </summary>
        /// <param name="baseUrl">Base url un which all parameters are appended.</param>
        /// <param name="queryParameters">Selected parameters to add to the base url.</param>
        /// <returns>The base url with all the parameters appended in a quary string format.</returns>
        internal string GetDrillDownQueryStringParametersUrl(string baseUrl, IDictionary<string, object> queryParameters)
        {
            string url = string.Empty;

            // Matches placeholders such as "{?Region}". The lazy group stops at the first closing
            // brace, so "{?a}{?b}" gives two matches.
            string regex = @"{\?(.*?)\}";

            if (!string.IsNullOrEmpty(baseUrl) && !string.Equals(baseUrl, "http://", StringComparison.OrdinalIgnoreCase))
            {
                url = Regex.Replace(baseUrl, regex, match =>
                {
                    if (match.Groups.Count != 2)
                    {
                        return match.Value;
                    }

                    string paramName = match.Groups[1].Value;

                    // "{?*}" expands to every request parameter. For example, with Region=EU and
                    // Year=2020, "/r?{?*}" becomes "/r?Region=EU&Year=2020".
                    if (string.Equals(match.Value, "{?*}"))
                    {
                        return this.GetParametersString(queryParameters);
                    }
                    else if (match.Value.IndexOf('*') != -1)
                    {
                        // Each "*" matches one or more characters of a key, bounded by word
                        // boundaries. For example, "{?Sales*}" selects SalesEU and SalesUS but not
                        // Sales. Other regex characters in the name are used unescaped.
                        Regex wildCardsRegex = new Regex(@"\b" + match.Groups[1].Value.Replace("*", "(.{1,})") + @"\b");
                        List<string> keys = queryParameters.Keys.ToList<string>();
                        var matchingKeys = keys.Where(key => wildCardsRegex.IsMatch(key)).ToList<string>();
                        return this.GetParametersString(queryParameters.Where(m => matchingKeys.Contains(m.Key)).ToDictionary(k => k.Key, v => v.Value));
                    }
                    else if (queryParameters.ContainsKey(paramName))
                    {
                        // A named placeholder is replaced by the bare value only, not by
                        // name=value.
                        return queryParameters[paramName].ToString();
                    }

                    // Unknown parameter names leave the placeholder text in the URL unchanged.
                    return match.Value;
                });
            }

            return url;
        }
    }
}

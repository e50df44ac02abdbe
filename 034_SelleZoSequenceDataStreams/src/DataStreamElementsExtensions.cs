/*
 * Flattens a filter collection's parameter lists, in filter order, into read-only lists or a
 * single dictionary. It also adds a key lookup on object dictionaries where ignoring case is
 * optional.
 */
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.DataStreams
{
    public static class DataStreamElementsExtensions
    {
        public static IEnumerable<string> GetFilterValues(this DashboardFilterCollection filters)
        {
            return filters.SelectMany(f => f.Values).ToList().AsReadOnly();
        }

        public static IDictionary<string,string> GetNamedParameters(this DashboardFilterCollection filters)
        {
            IDictionary<string, string> dictionary = new Dictionary<string, string>();
            // Add throws ArgumentException when two filters produce the same key, for example two
            // filters both named Region.
            filters.SelectMany(m => m.GetNamedParameters()).ToList().ForEach
                (m => dictionary.Add(m.Key, m.Value));
            return dictionary;
        }

        /// <summary>
        /// Scans the keys linearly with the chosen comparer and returns the first match in the
        /// dictionary's key order. With ignoreCase set, a lookup for region finds the key Region.
        /// </summary>
        public static bool TryGetValue(this IDictionary<string, object> source, string key, bool ignoreCase, out object value)
        {
            IEqualityComparer<string> comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            string foundKey = source.Keys.Where(m => comparer.Equals(m, key)).FirstOrDefault();
            if (foundKey != null)
            {
                value = source[foundKey];
                return true;
            }
            value = null;
            return false;
        }

        public static IEnumerable<string> GetNamedParametersDisplayText(this DashboardFilterCollection filters)
        {
            return filters.SelectMany(f => f.GetNamedParametersDisplayText()).ToList().AsReadOnly();
        }

        public static IEnumerable<string> GetNamedParametersValues(this DashboardFilterCollection filters)
        {
            return filters.SelectMany(f => f.GetNamedParametersValues()).ToList().AsReadOnly();
        }
    }
}

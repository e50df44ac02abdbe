/*
 * Small helpers for visual editors: shortening and title-casing display text, case-insensitive key
 * checks and add-or-replace writes on state dictionaries, optional encoding of strings written to
 * state, and converting a color to a hex string.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

#endregion

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    internal static class VisualEditorExtensions
    {
        #region Simple extensions

        internal static string Ellipsis(this string text, double length)
        {
            // Assumes about 8 width units per character and reserves 3 for the dots; for length
            // 200, 200/8 = 25, minus 3 gives 22, so a 30-character text becomes its first 22
            // characters plus "...".
            int charLength = (Int32)(length / 8) - "...".Length;
            if (text.Length <= charLength)
            {
                return text;
            }
            else
            {
                return text.Substring(0, charLength) + "...";
            }
        }

        internal static string ToTitleCase(this string text)
        {
            // Uses en-US without user overrides, so "hello world" becomes "Hello World" on any
            // machine culture.
            return new System.Globalization.CultureInfo("en-US", false).TextInfo.ToTitleCase(text);
        }

        public static bool ContainsKeyIgnoreCase<TValue>(this IDictionary<string, TValue> state, string key)
        {
            // Scans every key with an ordinal ignore-case comparison, so "Title" matches a stored
            // "TITLE".
            IList<string> keys = new List<string>(state.Keys);
            return keys.Any(p => string.Equals(p, key, StringComparison.OrdinalIgnoreCase));
        }

        public static void Set<TKey, TValue>(this IDictionary<TKey, TValue> state, TKey key, TValue value) where TValue : class
        {
            // Adding a null placeholder first makes the indexer write below work whether or not
            // the key existed.
            if (!state.ContainsKey(key))
            {
                state.Add(key, null);
            }

            state[key] = value;
        }

        public enum EncodeType { HtmlEncode, JavaScriptEncode, UrlEncode };

        public static void Set(this IDictionary<string, object> state, string key, object value, EncodeType encodeType)
        {
            if (!state.ContainsKey(key))
            {
                state.Add(key, null);
            }

            //Encode any string values we put into the state collection
            if (value is string)
            {
                // Only strings are encoded, with the encoder chosen by encodeType; other values
                // are stored as given.
                switch (encodeType)
                {
                    case EncodeType.HtmlEncode: state[key] = AntiXss.HtmlEncode((dynamic)value); break;
                    case EncodeType.JavaScriptEncode: state[key] = AntiXss.JavaScriptEncode((dynamic)value); break;
                    case EncodeType.UrlEncode: state[key] = AntiXss.UrlEncode((dynamic)value); break;
                }
            }
            else
            {
                state[key] = value;
            }
        }
        #endregion Simple extensions

        public static string GetBasicColorName(this System.Drawing.Color color)
        {
            // Each channel becomes two uppercase hex digits, so R=255, G=0, B=128 gives "#FF0080";
            // alpha is dropped.
            return String.Concat("#", BitConverter.ToString(new byte[1] { color.R }), BitConverter.ToString(new byte[1] { color.G }), BitConverter.ToString(new byte[1] { color.B }));
        }
    }
}

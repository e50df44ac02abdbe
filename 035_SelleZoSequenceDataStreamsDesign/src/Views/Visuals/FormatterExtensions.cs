/*
 * Extension helpers for a string-keyed state dictionary and for colors. Set adds or overwrites an
 * entry, and the second overload can pass string values through an AntiXss encoder chosen by
 * EncodeType. GetBasicColorName renders a color as a hex string.
 */
using SelleZo.Sequence.Design.Web.Expressions;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Expressions;
using System;
using System.Drawing;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public static class FormatterExtensions
    {
        public enum EncodeType
        {
            HtmlEncode,
            JavaScriptEncode,
            UrlEncode
            
        }
        public static void Set(this System.Collections.Generic.IDictionary<string, object> state, string key, object value)
        {
            // Adding a null entry first and then assigning through the indexer stores the value
            // whether or not the key already existed.
            if (!state.ContainsKey(key))
            {
                state.Add(key, null);
            }

            state[key] = value;
        }

        public static void Set(this System.Collections.Generic.IDictionary<string, object> state, string key, object value, EncodeType encodeType)
        {
            if (!state.ContainsKey(key))
            {
                state.Add(key, null);
            }

            // Only strings are encoded. Any other value, including null, is stored as given.
            if (value is string)
            {
                // An encodeType outside the three cases leaves the entry at its earlier value, or
                // null if the key was just added.
                switch (encodeType)
                {
                    case EncodeType.HtmlEncode:
                        state[key] = SelleZo.Sequence.Web.Security.AntiXss.HtmlEncode((dynamic)value);
                        break;
                    case EncodeType.JavaScriptEncode:
                        state[key] = SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode((dynamic)value);
                        break;
                    case EncodeType.UrlEncode:
                        state[key] = SelleZo.Sequence.Web.Security.AntiXss.UrlEncode((dynamic)value);
                        break;
                }
            }
            else
            {
                state[key] = value;
            }
        }

        public static string GetBasicColorName(this Color color)
        {
            // BitConverter.ToString of one byte gives two uppercase hex digits, so R=255, G=128,
            // B=0 gives #FF8000. Alpha is dropped.
            return "#" + BitConverter.ToString(new[] { color.R }) + BitConverter.ToString(new[] { color.G }) + BitConverter.ToString(new[] { color.B });
        }
    }
}

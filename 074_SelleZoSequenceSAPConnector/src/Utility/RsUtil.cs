/*
 * Wraps lookups in the Rs resources: GetString throws InvalidOperationException for a missing key
 * instead of returning null. The formatted overloads pass through Format, which formats with
 * Rs.Culture.
 */
using System;

namespace SelleZo.Sequence.SAPConnector.Utility
{
    internal static class RsUtil
    {
        /// <summary>
        ///   Looks up a localized object.
        /// </summary>
        internal static object GetObject(string name)
        {
            return Rs.ResourceManager.GetObject(name);
        }

        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string GetString(string name)
        {
            string value = Rs.ResourceManager.GetString(name);

            if (value == null)
                throw new InvalidOperationException(
                    string.Format("The key {0} does not exists in the resource file.", name));
            else
                return value;
        }

        internal static string GetString(string name, params object[] args)
        {
            return Format(GetString(name), args);
        }

        internal static string Format(string s, params object[] args)
        {
            // With no arguments, s is returned as is, so braces in it are never parsed as
            // placeholders.
            if (args == null || args.Length == 0) return s;

            // Enforce max length on all string parameters
            const int maxStringParamLength = 1024; // 1 KB
            // A string argument over 1024 characters is cut to 1021 characters plus '...', exactly
            // 1024 in all, and written back into the caller's args array.
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i] is string stringParam && stringParam.Length > maxStringParamLength)
                    args[i] = stringParam.Substring(0, maxStringParamLength - 3) + "...";
            }

            return string.Format(Rs.Culture, s, args);
        }
    }
}

/*
 * Wraps the assembly's resource manager for lookups and culture-aware formatting. String arguments
 * longer than 1024 characters are shortened before formatting.
 */
using System;
using System.Configuration;

namespace SelleZo.Sequence.Activities.Utility
{
    internal static class RsUtil
    {
        #region Methods

        internal static object GetObject(string name)
        {
            return Rs.ResourceManager.GetObject(name);
        }

        internal static string GetString(string name)
        {
            var stringValue = Rs.ResourceManager.GetString(name);

            if (stringValue == null)
            {
                // A missing key is treated as a configuration fault and raises an exception
                // instead of returning null.
                throw new ConfigurationErrorsException(String.Format("The key {0} does not exists in the resource file.", name));
            }

            return stringValue;
        }

        internal static string GetString(string format, params object[] args)
        {
            // With no arguments the text is returned untouched, so braces in it are never parsed
            // as placeholders.
            if (args == null || args.Length == 0)
                return format;

            for (int i = 0; i < args.Length; i++) {
                string argument = args[i] as string;
                // Truncation keeps the result at exactly 1024 characters: for example, a
                // 2000-character argument becomes its first 1021 characters plus "...". The args
                // array is changed in place.
                if (argument != null && argument.Length > 1024) {
                    args[i] = argument.Substring(0, 1021) + "...";
                }
            }

            return string.Format(Rs.Culture, format, args);
        }

        /// <summary>
        /// Behaves the same as the two-argument GetString: the same truncation, and formatting with
        /// Rs.Culture.
        /// </summary>
        internal static string Format(string s, params object[] args)
        {
            if (args == null || args.Length == 0)
                return s;

            for (int i = 0; i < args.Length; i++) {
                string argument = args[i] as string;
                if (argument != null && argument.Length > 1024) {
                    args[i] = argument.Substring(0, 1021) + "...";
                }
            }

            return string.Format(Rs.Culture, s, args);
        }

        #endregion
    }
}

/*
 * Reads and formats strings from the Rs resource manager, failing on missing string keys and
 * shortening long string arguments before formatting.
 */
using System;
using System.Configuration;
using System.Resources;
using SelleZo.Sequence.Jobs.Listeners.Email.Design;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Utility
{
    static class RsUtil
    {
        /// <summary>
        /// Unlike GetString, a missing key is not checked here; ResourceManager returns null for
        /// it.
        /// </summary>
        internal static object GetObject(string name)
        {
            object result = Rs.ResourceManager.GetObject(name);
            return result;
        }

        internal static string GetString(string name)
        {
            string result = Rs.ResourceManager.GetString(name);
            if (result == null)
                throw new ConfigurationErrorsException(String.Format("The key {0} does not exists in the resource file.", name));
            return result;
        }

        internal static string GetString(string name, params object[] args)
        {
            return Format(GetString(name), args);
        }

        /// <summary>
        /// With null or no arguments the template comes back unformatted, so braces in it stay
        /// literal. Long strings are replaced inside the caller's array itself: a 2000-character
        /// string becomes its first 1021 characters plus "...", 1024 in total.
        /// </summary>
        internal static string Format(string s, params object[] args)
        {
            if (null == args || args.Length == 0)
                return s;

            // Trim long strings so the message doesn't get super long
            for (int i = 0; i < args.Length; ++i)
            {
                string arg = args[i] as string;
                if (arg != null && arg.Length > 1024)
                    args[i] = arg.Substring(0, 1021) + "...";
            }

            return String.Format(Rs.Culture, s, args);
        }
    }
}

/*
 * Formats a resource string with Rs.Culture. Any string argument over 1024 characters is cut to
 * its first 1021 plus "...", 1024 in all.
 */
using System;

namespace SelleZo.Sequence.AzureServiceBus.Utility
{
    internal static class RsUtil
    {
        internal static string Format(string s, params object[] args)
        {
            // With no arguments the text is returned as is, so any braces in it are not parsed.
            if (args == null || args.Length == 0)
                return s;

            for (int i = 0; i < args.Length; i++)
            {
                string sa = args[i] as string;
                if (sa != null && sa.Length > 1024)
                {
                    args[i] = sa.Substring(0, 1021) + "...";
                }
            }
            return String.Format(Rs.Culture, s, args);
        }
    }
}

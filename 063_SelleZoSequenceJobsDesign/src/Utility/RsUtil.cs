/*
 * Looks up named entries through Rs.ResourceManager and formats text with Rs.Culture. GetString
 * turns a missing key into ConfigurationErrorsException instead of returning null. The formatting
 * overload runs the looked-up text through Format, which shortens long string arguments before
 * substitution.
 */
using System.Configuration;
using System.Resources;

namespace SelleZo.Sequence.Jobs.Design.Utility
{
    internal static class RsUtil
    {
        internal static object GetObject(string name)
        {
            return Rs.ResourceManager.GetObject(name);
        }

        internal static string GetString(string name)
        {
            string text = Rs.ResourceManager.GetString(name);
            if (text == null)
            {
                throw new ConfigurationErrorsException(string.Format("The key {0} does not exists in the resource file.", name));
            }
            return text;
        }

        internal static string GetString(string name, params object[] args)
        {
            return Format(GetString(name), args);
        }

        internal static string Format(string s, params object[] args)
        {
            // With no arguments the text comes back untouched, so placeholders such as {0} and
            // doubled braces stay exactly as written.
            if ((args == null) || (args.Length == 0))
            {
                return s;
            }
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i] as string;
                // Strings longer than 1024 characters are cut to 1021 characters plus "...",
                // giving exactly 1024: a 1500-character argument becomes its first 1021 characters
                // followed by the three dots.
                if ((arg != null) && (arg.Length > 1024))
                {
                    // Writes the shortened string back into args, so an array the caller passed in
                    // directly is changed in place.
                    args[i] = arg.Substring(0, 1021) + "...";
                }
            }
            return string.Format(Rs.Culture, s, args);
        }
    }
}

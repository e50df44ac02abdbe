/*
 * Looks up objects and strings in the Rs resource manager and formats strings with Rs.Culture,
 * throwing ConfigurationErrorsException when a string key is absent. GetString with arguments
 * chains that lookup into Format, which shortens long string arguments before formatting.
 */
using System.Configuration;
using System.Text;

namespace SelleZo.Sequence.Data.Utility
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

        /// <summary>
        /// With null or no args the text is returned as is, so braces in it are never parsed. A
        /// string argument longer than 1024 characters is replaced in args by its first 1021
        /// characters plus "...", e.g. 2000 characters become exactly 1024; other arguments pass
        /// unchanged.
        /// </summary>
        internal static string Format(string s, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return s;
            }

            for (int i = 0, e = args.Length; i < e; i++)
            {
                string value = args[i] as string;

                if (value == null)
                {
                    continue;
                }
                              
                if (value.Length > 1024)
                {
                    args[i] = value.Substring(0, 1021) + "...";
                    continue;
                }

            }
            return string.Format(Rs.Culture, s, args);
        }
    }
}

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
            string str = Rs.ResourceManager.GetString(name);
            if (str == null)
            {
                throw new ConfigurationErrorsException(string.Format("The key {0} does not exists in the resource file.", name));
            }
            return str;
        }

        internal static string GetString(string name, params object[] args)
        {
            return Format(GetString(name), args);
        }

        internal static string Format(string s, params object[] args)
        {
            if ((args == null) || (args.Length == 0))
            {
                return s;
            }
            for (int i = 0; i < args.Length; i++)
            {
                string str2 = args[i] as string;
                if ((str2 != null) && (str2.Length > 0x400))
                {
                    args[i] = str2.Substring(0, 0x3fd) + "...";
                }
            }
            return string.Format(Rs.Culture, s, args);
        }
    }
}

/*
 * Formats resource strings with Rs.Culture after cutting any string argument longer than 1024
 * characters to its first 1021 plus "...", writing the shortened strings back into the caller's
 * args array.
 */
namespace SelleZo.Sequence.HotOperations.Utility
{
	static class RsUtil
	{
		internal static string Format(string s, params object[] args)
		{
			if (args == null || args.Length == 0)
				return s;

			for (int i = 0; i < args.Length; i++)
			{
				string str = args[i] as string;
				if (str != null && str.Length > 1024)
					args[i] = str.Substring(0, 1021) + "...";
			}

			return string.Format(Rs.Culture, s, args);
		}
	}
}

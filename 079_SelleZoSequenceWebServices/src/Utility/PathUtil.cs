using System;
using System.Web;

namespace SelleZo.Sequence.Web.Services.Utility
{
	/// <summary>
	/// Paths of the web service listeners: a listener's URL as stored (application-relative, "~/...")
	/// and the path its stub is compiled from.
	/// </summary>
	internal static class PathUtil
	{
		private const string AsmxExtension = ".asmx";
		private const string SqasmxExtension = ".sqasmx";

		/// <summary>
		/// An application-relative path made absolute; other paths come back as they are.
		/// </summary>
		internal static string ToAbsolute(string path)
		{
			if (!string.IsNullOrEmpty(path) && path.StartsWith("~", StringComparison.Ordinal))
				return VirtualPathUtility.ToAbsolute(path);

			return path;
		}

		/// <summary>
		/// The ".asmx" path with the listeners' own extension, which no file on disk has.
		/// </summary>
		internal static string AsmxToSqasmx(string path)
		{
			if (path != null && path.EndsWith(AsmxExtension, StringComparison.OrdinalIgnoreCase))
				return path.Substring(0, path.Length - AsmxExtension.Length) + SqasmxExtension;

			return path;
		}
	}
}

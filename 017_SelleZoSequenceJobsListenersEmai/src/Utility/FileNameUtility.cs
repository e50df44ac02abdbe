// 017's own copy of the listeners' file-name helpers (015 holds the same class, internal to it); here as extension methods, as 017's converter calls them.
using System;
using System.Text.RegularExpressions;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Utility
{
	internal static class FileNameUtility
	{
		internal static string GetExtension(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return fileName;
			}

			// The last dot wins, so "a.tar.gz" yields ".gz"; the returned extension includes the
			// dot.
			int lastIndex = fileName.LastIndexOf('.');
			if (lastIndex == -1)
			{
				return string.Empty;
			}

			return fileName.Substring(lastIndex);
		}

		internal static string GetFileNameWithoutExtension(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return fileName;
			}

			int lastIndex = fileName.LastIndexOf('.');
			if (lastIndex == -1)
			{
				return fileName;
			}

			return fileName.Substring(0, lastIndex);
		}

		/// <summary>
		/// Names of 255 chars or fewer, null and empty come back unchanged.
		/// </summary>
		internal static string LimitFileNameTo255Chars(this string fileName)
		{
			const int maxFileNameLength = 255;

			if (string.IsNullOrEmpty(fileName) || fileName.Length <= maxFileNameLength)
			{
				return fileName;
			}

            var extension = GetExtension(fileName);
			var fileWithoutExtension = GetFileNameWithoutExtension(fileName);

            // Worked example: a 300-char name with ".pdf" keeps 255 - 4 - 3 = 248 chars, then
            // "...", then ".pdf", giving exactly 255.
            var lenFileNameToCopy = maxFileNameLength - extension.Length - 3; //nr of chars between start and the '...'
			if (lenFileNameToCopy < 0)
			{
				return fileName.Substring(0, maxFileNameLength - 3) + "...";
			}

			return fileWithoutExtension.Substring(
                0,
                lenFileNameToCopy
                ) + "..." + extension;
		}

		/// <summary>
		/// The extension is split off first so its dot survives; dots elsewhere are stripped with
		/// the other listed characters.
		/// </summary>
		internal static string RemoveIllegalCharactersFromFileName(this string fileName)
		{
            var extension = GetExtension(fileName);
		    var fileWithoutExtension = GetFileNameWithoutExtension(fileName);

			var re = new Regex(@"[/<>:""|?*\\,.;]", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
			var newFileName = re.Replace(fileWithoutExtension, string.Empty);

		    return newFileName + (extension.Length > 0 ? "." + re.Replace(extension.Substring(1), string.Empty) : extension);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Hosting;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.Utility
{
	/// <summary>
	/// Utility class that handles Web urls operations.
	/// </summary>
	public static class UrlUtility
	{
        /// <summary>
        /// Keyed case-insensitively, so "~/a.js" and "~/A.JS" share an entry. The stamp is computed
        /// once per process, so later file edits are not reflected until the application restarts.
        /// </summary>
        private static Dictionary<string, string> fingerprintCache = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Return url with added fingerprint(precisely file's last write time in ticks) to request paramter.
		/// </summary>
		public static string GetFingerprint(string relativeUrl)
		{
			Guard.ArgumentNotNull("relativeUrl", relativeUrl);
			string url;
			bool found;
			lock (fingerprintCache)
			{
				found = fingerprintCache.TryGetValue(relativeUrl, out url);
			}
			if (!found)
			{
				// App-relative paths become absolute before mapping, so the cached URL can be
				// emitted directly.
				url = VirtualPathUtility.IsAppRelative(relativeUrl) ? VirtualPathUtility.ToAbsolute(relativeUrl) : relativeUrl;
				// A missing file yields File.GetLastWriteTime's fixed fallback time rather than an
				// exception, so it still gets a stamp.
				long currentFingerprint = File.GetLastWriteTime(HostingEnvironment.MapPath(url)).Ticks;
				url = url + "?d=" + currentFingerprint.ToString(CultureInfo.InvariantCulture);
                lock (fingerprintCache)
                {
                    fingerprintCache[relativeUrl] = url;
                }
			}
			return url;
		}

		/// <summary>
		/// Accepts "/" and "/x" and "~/x". Rejects "//host" and "/\host", which browsers treat as
		/// another host.
		/// </summary>
		public static bool IsLocalUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return false;
			}

			// Posting to a relative internal page.
			return url[0] == '/'
			       && (url.Length == 1
			           || (url[1] != '/' && url[1] != '\\'))

			       // Posting to an absolute internal page.
			       || (url.Length > 1
			           && url[0] == '~'
			           && url[1] == '/');
		}
	}
}

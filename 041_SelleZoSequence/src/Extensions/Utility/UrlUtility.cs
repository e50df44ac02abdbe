using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace SelleZo.Sequence.Extensions.Utility
{
	/// <summary>
	/// URL helpers of the web controls.
	/// </summary>
	internal static class UrlUtility
	{
		private static readonly ConcurrentDictionary<string, string> fingerprints = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Adds the last write time of the file the URL names as a "d" query parameter, so that a
		/// changed file gets a new URL and is not served from a browser cache. Computed once per
		/// URL and process.
		/// </summary>
		internal static string GetFingerprint(string url)
		{
			return fingerprints.GetOrAdd(url, u =>
			{
				var absolute = VirtualPathUtility.IsAppRelative(u) ? VirtualPathUtility.ToAbsolute(u) : u;
				var path = HostingEnvironment.MapPath(absolute);
				var ticks = path == null ? 0L : File.GetLastWriteTime(path).Ticks;
				return absolute + "?d=" + ticks.ToString(CultureInfo.InvariantCulture);
			});
		}
	}
}

using System.Web.Configuration;

namespace SelleZo.Sequence.Studio
{
	/// <summary>
	/// The Studio's application settings: GetValue reads a key of the site's appSettings (web.config);
	/// a missing key reads null.
	/// </summary>
	public class AppConfig
	{
		public string GetValue(string key)
		{
			return WebConfigurationManager.AppSettings[key];
		}
	}
}

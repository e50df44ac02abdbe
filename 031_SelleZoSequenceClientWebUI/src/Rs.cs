using System.Globalization;
using System.Resources;

namespace SelleZo.Sequence.Client.Web.UI
{
	/// <summary>
	/// The texts of this part's views and controls (SelleZo.Sequence.Client.Web.UI.Rs.resx), in
	/// the current UI culture.
	/// </summary>
	internal static class Rs
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("SelleZo.Sequence.Client.Web.UI.Rs", typeof(Rs).Assembly);
				}
				return resourceManager;
			}
		}

		/// <summary>
		/// Null when there is no text of the name.
		/// </summary>
		internal static string GetString(string name)
		{
			return ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
		}
	}
}

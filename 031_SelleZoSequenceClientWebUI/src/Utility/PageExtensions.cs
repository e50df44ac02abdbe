using System.Web.UI;
using SelleZo.Sequence.Forms.Web.UI;

namespace SelleZo.Sequence.Client.Web.UI
{
	/// <summary>
	/// Which version of the Rad controls the page's forms run with.
	/// </summary>
	internal static class PageExtensions
	{
		/// <summary>
		/// 7 when the form control's compatibility level item of the page says "V7"; 8 otherwise.
		/// </summary>
		internal static int GetRadControlsVersion(this Page page)
		{
			return page.Items[PageItemsKeys.FormControlCompatibilityLevel] as string == "V7" ? 7 : 8;
		}
	}
}

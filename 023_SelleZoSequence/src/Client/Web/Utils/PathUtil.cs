using System.Web;

namespace SelleZo.Sequence.Client.Web.Utils
{
	/// <summary>
	/// Paths of the explorer's pages.
	/// </summary>
	public static partial class PathUtil
	{
		/// <summary>
		/// The application's "_layouts/" folder (ViewFile.aspx, RuntimeDialog.aspx...), with a
		/// trailing slash; "/_layouts/" outside a request.
		/// </summary>
		public static string LayoutsVirtualPath
		{
			get
			{
				if (HttpContext.Current == null)
					return "/_layouts/";

				return VirtualPathUtility.ToAbsolute("~/_layouts/");
			}
		}
	}
}

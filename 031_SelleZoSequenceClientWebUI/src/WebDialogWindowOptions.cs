using System.Collections.Specialized;
using System.Web;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Client.Web.UI
{
	/// <summary>
	/// How a view opens as a dialog window: the page (Url) and its query string, the window's
	/// size and place (empty units leave them to the browser), and its chrome.
	/// </summary>
	public class WebDialogWindowOptions
	{
		private readonly NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);

		public WebDialogWindowOptions()
		{
			Resizable = true;
			ShowStatusBar = true;
		}

		public string Url { get; set; }

		/// <summary>
		/// ToString gives the encoded query ("view=X&amp;messageInstanceId=1").
		/// </summary>
		public NameValueCollection QueryString
		{
			get { return queryString; }
		}

		/// <summary>
		/// Url with the query string appended.
		/// </summary>
		public string NavigateUrl
		{
			get
			{
				string url = Url ?? string.Empty;
				if (queryString.Count == 0)
					return url;

				return url + (url.Contains("?") ? "&" : "?") + queryString.ToString();
			}
		}

		public Unit Width { get; set; }

		public Unit Height { get; set; }

		public Unit Left { get; set; }

		public Unit Top { get; set; }

		/// <summary>
		/// Centers the window; Left and Top are then not used.
		/// </summary>
		public bool Center { get; set; }

		public bool Resizable { get; set; }

		public bool ShowStatusBar { get; set; }
	}
}

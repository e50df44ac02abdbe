/*
 * Abstract, serializable base for window options, requiring a URL, a query string collection and
 * an internal owner control.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI
{
	[Serializable]
	public abstract class WindowOptions : IWindowOptions
	{
		public abstract string Url
		{
			get;
			set;
		}

		internal abstract Control Owner
		{
			get;
		}

		public abstract NameValueCollection QueryString
		{
			get;
		}
	}
}

/*
 * Holds the cookie settings that CookieManager copies onto each HttpCookie; Path starts as / so
 * cookies cover the whole site, and a null Expires means none is set.
 */
using System;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	public class CookieOptions
	{
		public CookieOptions()
		{
			Path = "/";
		}

		public string Domain { get; set; }
		public string Path { get; set; }
		public DateTime? Expires { get; set; }
		public bool Secure { get; set; }
		public bool HttpOnly { get; set; }
	}
}

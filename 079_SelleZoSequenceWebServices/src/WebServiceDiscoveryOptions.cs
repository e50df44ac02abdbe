/*
 * Serializable settings for discovering a web service: redirect, decompression and
 * pre-authentication flags, a credential choice, an optional proxy server with its own account,
 * and a timeout. The constructor sets only the three flags, all to true. Timeout starts at 0 and
 * the string settings start at null.
 */
using System;
using System.Web.Services.Discovery;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Web.Services
{
	[Serializable]
	public class WebServiceDiscoveryOptions
	{
		#region Constructors

		public WebServiceDiscoveryOptions()
		{
			this.AllowAutoRedirect = true;
			this.EnableDecompression = true;
			this.PreAuthenticate = true;
		}

		#endregion // Constructors

		#region Properties

		public bool AllowAutoRedirect
		{
			get;
			set;
		}

		public bool EnableDecompression
		{
			get;
			set;
		}

		public bool PreAuthenticate
		{
			get;
			set;
		}

		public CredentialType CredentialType
		{
			get;
			set;
		}

		public string CredentialName
		{
			get;
			set;
		}

		public string ProxyAddress
		{
			get;
			set;
		}

		public string ProxyUserName
		{
			get;
			set;
		}

		public string ProxyPassword
		{
			get;
			set;
		}

		public string ProxyDomain
		{
			get;
			set;
		}

		public int Timeout
		{
			get;
			set;
		}

		#endregion // Properties
	}
}

namespace SelleZo.Sequence.Web.Services
{
	using System;
	using System.IO;
	using System.Web.Hosting;

	/// <summary>
	/// Placeholder file for listener endpoints; it carries no content of its own.
	/// </summary>
	internal sealed class WebServiceListenerVirtualFile : VirtualFile
	{
		internal WebServiceListenerVirtualFile(string virtualPath, WebServiceListenerVirtualPathProvider provider)
			: base(virtualPath)
		{
			this.path = virtualPath;
			this.provider = provider;
		}

		public override Stream Open()
		{
			// No stream is given; the build provider of the listeners' paths
			// (WebServiceListenerBuildProvider) gives the listener's type without reading this file.
			return null;
		}

		private String path;
		private WebServiceListenerVirtualPathProvider provider;
	}
}

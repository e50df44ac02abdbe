namespace SelleZo.Sequence.Web.Services
{
	using System;
	using System.Collections;
	using System.Web.Caching;
	using System.Web.Hosting;

	/// <summary>
	/// Answers for listener paths only while a listener definition is in the current scope;
	/// otherwise every call goes to the previous provider.
	/// </summary>
	internal sealed class WebServiceListenerVirtualPathProvider : VirtualPathProvider
	{
		internal WebServiceListenerVirtualPathProvider()
		{
		}

		public override String CombineVirtualPaths(String basePath, String relativePath)
		{
			if (GetWebServiceListenerDefinition() != null)
			{
				return base.CombineVirtualPaths(basePath, relativePath);
				
			}
			return Previous.CombineVirtualPaths(basePath, relativePath);
		}

		public override Boolean FileExists(String virtualPath)
		{
			if (GetWebServiceListenerDefinition() != null)
			{
				// Since WebServiceListener uses an xml file that should not exists and never pass the validations inside the ASP.NET
				// to arrive to a point where this API is called, the CLR will always call manually Open method. Return true always.
				return true;
			}
			return Previous.FileExists(virtualPath);
		}

		public override VirtualFile GetFile(String virtualPath)
		{
			WebServiceListenerDefinition definition = GetWebServiceListenerDefinition();
			if (definition != null)
			{
				return new WebServiceListenerVirtualFile(virtualPath, this);
			}
			return Previous.GetFile(virtualPath);
		}

		public override String GetFileHash(String virtualPath, IEnumerable virtualPathDependencies)
		{
			WebServiceListenerDefinition definition = GetWebServiceListenerDefinition();
			if (definition != null)
			{
				// The definition hash serves as both the file hash and the cache key, so compiled
				// output is reused until the definition changes.
				return definition.HashString;
			}
			return Previous.GetFileHash(virtualPath, virtualPathDependencies);
		}

		public override String GetCacheKey(String virtualPath)
		{
			WebServiceListenerDefinition definition =  GetWebServiceListenerDefinition();
			if (definition != null)
			{
				return definition.HashString;
			}
			return Previous.GetCacheKey(virtualPath);
		}

		static WebServiceListenerDefinition GetWebServiceListenerDefinition()
		{
			// The scope is ambient, so the result depends on the calling context rather than on
			// the virtual path.
			return WebReferenceDefinitionScope.Current as WebServiceListenerDefinition;
		}
	}
}

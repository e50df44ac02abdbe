using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using SelleZo.Sequence.Security;

namespace SelleZo.Tests
{
	/// <summary>
	/// A site of the repository (sites/&lt;name&gt;) copied to a temporary folder for a test's ASP.NET host: the
	/// tests' binaries and XspLite in bin/, the site's markup and files beside them; the web.config is the test's.
	/// </summary>
	static class TestSites
	{
		internal static string Copy(string name)
		{
			string site = New(name);

			string markup = Path.Combine(Repository(), "sites", name);
			foreach (string file in Directory.GetFiles(markup, "*", SearchOption.AllDirectories))
			{
				string relative = file.Substring(markup.Length + 1);
				if (relative.StartsWith("bin") || relative.StartsWith("obj") || Path.GetFileName(file) == "web.config" || file.EndsWith(".csproj"))
					continue;
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(site, relative)));
				File.Copy(file, Path.Combine(site, relative));
			}
			return site;
		}

		/// <summary>
		/// A new site folder in the temporary folder whose bin holds the tests' binaries and XspLite.
		/// </summary>
		internal static string New(string name)
		{
			string site = Path.Combine(Path.GetTempPath(), "sz-" + name.ToLowerInvariant() + "-" + Guid.NewGuid().ToString("N"));
			string bin = Directory.CreateDirectory(Path.Combine(site, "bin")).FullName;
			string binaries = Path.GetDirectoryName(typeof(TestSites).Assembly.Location);
			foreach (string file in Directory.GetFiles(binaries, "*.dll").Concat(Directory.GetFiles(binaries, "XspLite.exe")))
				File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
			return site;
		}

		/// <summary>
		/// A request to a copied site as a browser on this machine sends it; the caller adds its own headers and body.
		/// </summary>
		internal static Exchange Request(string verb, string pathAndQuery)
		{
			int query = pathAndQuery.IndexOf('?');
			var exchange = new Exchange
			{
				Verb = verb,
				Path = query < 0 ? pathAndQuery : pathAndQuery.Substring(0, query),
				Query = query < 0 ? "" : pathAndQuery.Substring(query + 1),
				RawUrl = pathAndQuery,
				RemoteAddress = "127.0.0.1",
				Protocol = "HTTP/1.1",
			};
			exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Host", "127.0.0.1"));
			return exchange;
		}

		/// <summary>The body of a site's answer.</summary>
		internal static string Body(Exchange exchange)
		{
			return Encoding.UTF8.GetString(exchange.ResponseBody);
		}

		internal static string Repository([CallerFilePath] string file = null)
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
		}
	}

	/// <summary>
	/// What the probe inside a copied site's ASP.NET domain (whose bin holds XspLite) does: lives as long as the
	/// domain, unloads it, and passes a request to ASP.NET as XspLite does.
	/// </summary>
	public abstract class SiteProbe : MarshalByRefObject
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void Close()
		{
			HttpRuntime.UnloadAppDomain();
		}

		public Exchange Send(Exchange exchange)
		{
			return new Gateway().Process(exchange);
		}

		/// <summary>
		/// Creates the page of the virtual path as the site builds it and processes it with a GET of the query given, for
		/// the user (held in a session too where session is set); returns what it wrote. The studio's pages run only in
		/// the studio's application (its Global, the licence provider). A body given is posted, as the designer's client
		/// posts its XML.
		/// </summary>
		protected static string ProcessStudioPage(string virtualPath, string query, AuthenticatedUser user, bool session, string body = null)
		{
			var output = new StringWriter();
			string file = virtualPath.TrimStart('~', '/');
			var context = new HttpContext(body == null ? new SimpleWorkerRequest(file, query, output) : new PostedRequest(file, query, body, output));
			context.Items["AuthenticatedUser"] = user;
			if (session)
			{
				var items = new SessionStateItemCollection();
				items["AuthenticatedUser"] = user;
				SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("session", items, new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			}
			context.ApplicationInstance = new SelleZo.Sequence.Studio.Global();
			HttpContext.Current = context;
			try
			{
				using (SecurityManager.Impersonate(user, false))
				{
					var page = (IHttpHandler)BuildManager.CreateInstanceFromVirtualPath(virtualPath, typeof(Page));
					page.ProcessRequest(context);
					context.Response.Flush();
				}
				return output.ToString();
			}
			catch (HttpException ex)
			{
				// ASP.NET's exceptions don't cross back to the test's domain; their text does.
				throw new InvalidOperationException(ex.ToString());
			}
			finally
			{
				HttpContext.Current = null;
			}
		}
	}

	/// <summary>
	/// The XML a client posts to a page, as a web server hands it to ASP.NET: in a hosted site, or to a handler
	/// run outside one (its application in the folder given).
	/// </summary>
	sealed class PostedRequest : SimpleWorkerRequest
	{
		readonly byte[] body;

		public PostedRequest(string page, string query, string body, TextWriter output)
			: base(page, query, output)
		{
			this.body = Encoding.UTF8.GetBytes(body);
		}

		public PostedRequest(string folder, string page, string body, TextWriter output, bool unhosted)
			: base("/", folder, page, "", output)
		{
			this.body = Encoding.UTF8.GetBytes(body);
		}

		public override string GetHttpVerbName() { return "POST"; }

		public override string GetKnownRequestHeader(int index)
		{
			if (index == HeaderContentType) return "text/xml";
			if (index == HeaderContentLength) return body.Length.ToString(System.Globalization.CultureInfo.InvariantCulture);
			return base.GetKnownRequestHeader(index);
		}

		public override byte[] GetPreloadedEntityBody() { return body; }
		public override int GetPreloadedEntityBodyLength() { return body.Length; }
		public override int GetTotalEntityBodyLength() { return body.Length; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using System.Xml.Linq;
using SelleZo.Sequence.Security;

namespace SelleZo.Tests
{
	/// <summary>
	/// A site of the repository (sites/&lt;name&gt;) copied to a temporary folder for a test's ASP.NET host: the
	/// tests' binaries and XspLite in bin/, the site's markup, web.config and files beside them.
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
				if (relative.StartsWith("bin") || relative.StartsWith("obj") || file.EndsWith(".csproj"))
					continue;
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(site, relative)));
				File.Copy(file, Path.Combine(site, relative));
			}
			return site;
		}

		/// <summary>
		/// Rewrites a copied site's own web.config for a test's host, changing only what stands in for what can't be had
		/// here: the persistence section's database and SQL Server providers become the memory database and the
		/// providers given (a type given twice is kept once, the first), the notification service tells the site's engine
		/// only (localOnly: the database's Service Broker can't be had), and the stand-in services given that the site
		/// doesn't list come before the site's. The
		/// engine's sections given are declared, the engine's elements given replace those of their names, and the
		/// change given is made last.
		/// </summary>
		internal static void Configure(string site, string standIns, string providers, string sections = "", string engine = "", Action<XElement> change = null)
		{
			string path = Path.Combine(site, "web.config");
			XElement config = XElement.Load(path), sequence = config.Element("sequence.engine"), services = sequence.Element("services"), persistence = sequence.Element("persistence");
			Func<XElement, string> type = e => (string)e.Attribute("type");
			persistence.ReplaceNodes(new XElement("database", new XAttribute("provider", "memory"), new XAttribute("connectionString", "memory")), Fragment(providers));
			persistence.Elements().GroupBy(type).SelectMany(g => g.Skip(1)).Remove();
			if (sequence.Element("notifications") != null)
				sequence.Element("notifications").SetAttributeValue("localOnly", "true");
			services.AddFirst(Fragment(standIns).Where(s => !services.Elements().Any(e => type(e) == type(s))).ToList());
			Merge(config.Element("configSections").Element("sectionGroup"), sections);
			Merge(sequence, engine);
			if (change != null)
				change(config);
			config.Save(path);
		}

		/// <summary>Adds the elements given, each in place of the element of its name (and name attribute).</summary>
		static void Merge(XElement parent, string elements)
		{
			foreach (XElement element in Fragment(elements))
			{
				parent.Elements(element.Name).Where(e => (string)e.Attribute("name") == (string)element.Attribute("name")).Remove();
				parent.Add(element);
			}
		}

		static IEnumerable<XElement> Fragment(string xml)
		{
			return XElement.Parse("<fragment>" + xml + "</fragment>").Elements().ToList();
		}

		/// <summary>Unloads a site's domain; a domain that ASP.NET already unloaded (its application restarted) is left as it is.</summary>
		internal static void Close(SiteProbe probe)
		{
			try { probe.Close(); } catch (AppDomainUnloadedException) { }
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

		/// <summary>
		/// A postback of a page as its form rendered it (its hidden state fields), with the fields given.
		/// </summary>
		internal static string PostBack(string html, params string[] fields)
		{
			var values = Regex.Matches(html, "<input[^>]*type=\"hidden\"[^>]*>").Cast<Match>()
				.Select(m => new { Name = Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value, Value = Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value })
				.Where(f => f.Name.StartsWith("__"))
				.Select(f => f.Name + "=" + Uri.EscapeDataString(HttpUtility.HtmlDecode(f.Value)));
			return string.Join("&", values.Concat(fields));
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
		/// Creates the page of the virtual path as the site builds it and processes it with a GET of the query given, or
		/// a POST of the form given, for the user (held in a session too where session is set; the session's items are
		/// those given, else new ones); returns what it wrote. The studio's pages run only in the studio's application
		/// (its Global, the licence provider).
		/// </summary>
		protected static string ProcessStudioPage(string virtualPath, string query, AuthenticatedUser user, bool session, string form = null, SessionStateItemCollection items = null, string contentType = "application/x-www-form-urlencoded")
		{
			var output = new StringWriter();
			string path = virtualPath.TrimStart('~', '/');
			var context = new HttpContext(form == null ? new SimpleWorkerRequest(path, query, output)
				: new FormPost(path, query, form, output, contentType));
			context.Items["AuthenticatedUser"] = user;
			if (session)
			{
				items = items ?? new SessionStateItemCollection();
				items["AuthenticatedUser"] = user;
				SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("session", items, new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			}
			context.ApplicationInstance = new SelleZo.Sequence.Studio.Global();
			// The application serves this request, as ASP.NET hands it its context (Mono keeps it in a private field).
			typeof(HttpApplication).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(context.ApplicationInstance, context);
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
	/// A POST as a web server hands it to ASP.NET: the page of the application, the query, and a body of the content
	/// type given.
	/// </summary>
	sealed class FormPost : SimpleWorkerRequest
	{
		readonly byte[] body;
		readonly string contentType;

		/// <summary>For an application at "/" in the temporary folder, outside a site's domain.</summary>
		public FormPost(string page, string query, string contentType, string body, TextWriter output)
			: base("/", Path.GetTempPath(), page, query, output)
		{
			this.body = Encoding.UTF8.GetBytes(body);
			this.contentType = contentType;
		}

		/// <summary>Inside a site's domain, for its application.</summary>
		public FormPost(string page, string query, string body, TextWriter output, string contentType = "application/x-www-form-urlencoded")
			: base(page, query, output)
		{
			this.body = Encoding.UTF8.GetBytes(body);
			this.contentType = contentType;
		}

		public override string GetHttpVerbName() { return "POST"; }

		public override string GetKnownRequestHeader(int index)
		{
			if (index == HeaderContentType) return contentType;
			if (index == HeaderContentLength) return body.Length.ToString(System.Globalization.CultureInfo.InvariantCulture);
			return base.GetKnownRequestHeader(index);
		}

		public override byte[] GetPreloadedEntityBody() { return body; }
		public override int GetPreloadedEntityBodyLength() { return body.Length; }
		public override int GetTotalEntityBodyLength() { return body.Length; }
		public override bool IsEntireEntityBodyIsPreloaded() { return true; }
	}
}

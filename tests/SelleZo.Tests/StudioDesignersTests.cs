using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web.Hosting;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's workflow designer folder (the repository's sites/Studio/Web/UI/AppStudio markup:
	/// 028's builder web service and pages) in a temporary site with the tests' binaries, hosted in an
	/// ASP.NET application domain as XspLite hosts it; its web.config is the test's own (no database).
	/// Requests pass through XspLite's Gateway (<see cref="PortalProbe.Send"/>).
	/// </summary>
	public sealed class StudioDesignersSite : IDisposable
	{
		readonly string site;

		public StudioDesignersSite()
		{
			site = Path.Combine(Path.GetTempPath(), "sz-studio-designers-" + Guid.NewGuid().ToString("N"));
			string bin = Directory.CreateDirectory(Path.Combine(site, "bin")).FullName;
			string binaries = Path.GetDirectoryName(typeof(StudioDesignersSite).Assembly.Location);
			foreach (string file in Directory.GetFiles(binaries, "*.dll").Concat(Directory.GetFiles(binaries, "XspLite.exe")))
				File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));

			string markup = Path.Combine(Repository(), "sites", "Studio", "Web", "UI", "AppStudio");
			foreach (string file in Directory.GetFiles(markup, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(site, "Web", "UI", "AppStudio", file.Substring(markup.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}

			File.WriteAllText(Path.Combine(site, "web.config"), "<?xml version=\"1.0\"?><configuration><system.web>"
				+ "<customErrors mode=\"Off\" /><compilation debug=\"true\" batch=\"false\" />"
				+ "</system.web></configuration>");

			Probe = (PortalProbe)ApplicationHost.CreateApplicationHost(typeof(PortalProbe), "/", site + Path.DirectorySeparatorChar);
		}

		static string Repository([CallerFilePath] string file = null)
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
		}

		public PortalProbe Probe { get; private set; }

		public Exchange Get(string pathAndQuery)
		{
			int query = pathAndQuery.IndexOf('?');
			var exchange = new Exchange
			{
				Verb = "GET",
				Path = query < 0 ? pathAndQuery : pathAndQuery.Substring(0, query),
				Query = query < 0 ? "" : pathAndQuery.Substring(query + 1),
				RawUrl = pathAndQuery,
				RemoteAddress = "127.0.0.1",
				Protocol = "HTTP/1.1",
			};
			exchange.RequestHeaders.Add(new System.Collections.Generic.KeyValuePair<string, string>("Host", "127.0.0.1"));
			return Probe.Send(exchange);
		}

		public void Dispose()
		{
			Probe.Close();
			try { Directory.Delete(site, true); } catch (IOException) { }
		}
	}

	public class StudioDesignersTests : IClassFixture<StudioDesignersSite>
	{
		readonly StudioDesignersSite site;

		public StudioDesignersTests(StudioDesignersSite site)
		{
			this.site = site;
		}

		[Fact]
		public void WorkflowBuilderServiceAnswersItsScriptProxyWithoutASession()
		{
			Exchange js = site.Get("/Web/UI/AppStudio/WorkflowBuilderService.asmx/js");
			string body = PortalSite.Body(js);

			Assert.True(js.Status == 200, js.Status + " " + body);
			Assert.Contains("SelleZo.Sequence.AppStudio.WorkflowBuilderService", body);
			Assert.Contains("InvokeToolboxItem", body);
			Assert.Contains("QuickBindWorkflowElements", body);
			Assert.Contains("DiagramActivityElement", body);
			Assert.Null(PortalSite.Header(js, "Set-Cookie"));
		}
	}
}

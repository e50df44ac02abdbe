using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Web;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// An ASP.NET application domain over a site whose web.config lists the test's view services
	/// (<see cref="FlowtimeTestTemplates"/>) and whose flowtime services configuration names the
	/// processes service, as the portal's site has them.
	/// </summary>
	public sealed class FlowtimePortalDomain : IDisposable
	{
		readonly string site;

		public FlowtimePortalDomain()
		{
			site = Path.Combine(Path.GetTempPath(), "sz-ftc-" + Guid.NewGuid().ToString("N"));
			var bin = Directory.CreateDirectory(Path.Combine(site, "bin")).FullName;
			foreach (var file in Directory.GetFiles(Path.GetDirectoryName(typeof(FlowtimePortalProbe).Assembly.Location), "*.dll"))
				File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));

			File.WriteAllText(Path.Combine(site, "web.config"), "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"sequence.engine\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineConfigurationSectionGroup, SelleZo.Sequence\">"
				+ "<section name=\"services\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineServiceConfigurationSection, SelleZo.Sequence\" />"
				+ "</sectionGroup></configSections><sequence.engine>"
				+ "<services><add type=\"" + typeof(FlowtimeTestTemplates).AssemblyQualifiedName + "\" /></services>"
				+ "</sequence.engine></configuration>");

			var config = Directory.CreateDirectory(Path.Combine(site, "Shared Resources", "Components", "Flowtime", "Config")).FullName;
			File.WriteAllText(Path.Combine(config, "Services.config"), "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"ft\"><section name=\"BusinessProcessesService\" type=\"SelleZo.Sequence.Flowtime.Services.Configuration.ServiceConfigurationSection, SelleZo.Sequence.Flowtime.Services\" /></sectionGroup>"
				+ "</configSections><ft><BusinessProcessesService ServiceType=\"SelleZo.Sequence.Flowtime.Services.Processes.ProcessesService, SelleZo.Sequence.Flowtime.Services\" /></ft></configuration>");

			Probe = (FlowtimePortalProbe)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(FlowtimePortalProbe), "/", site);
		}

		public FlowtimePortalProbe Probe { get; private set; }

		public void Dispose()
		{
			Probe.Close();
			Directory.Delete(site, true);
		}
	}

	/// <summary>
	/// Runs inside <see cref="FlowtimePortalDomain"/>: starts the engine as the web module does, opens
	/// the host the portal's processes service activator makes on 127.0.0.1, and posts to it over HTTP.
	/// </summary>
	public sealed class FlowtimePortalProbe : MarshalByRefObject
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void Close()
		{
			HttpRuntime.UnloadAppDomain();
		}

		public string Post(string operation, string body)
		{
			var engine = WorkflowEngineHttpModule.Engine;
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			ServiceHost host;
			// The activator reads the services configuration through the site's virtual paths,
			// which Mono's hosting environment maps only within a request.
			HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Processes.svc", "", new StringWriter()));
			try
			{
				host = new SelleZo.Sequence.Flowtime.SharePoint.ProcessesServiceActivator().CreateServiceHost(new[] { new Uri("http://127.0.0.1:" + port + "/_vti_bin/Processes.svc") });
			}
			finally
			{
				HttpContext.Current = null;
			}

			host.Open();
			try
			{
				using (var client = new WebClient())
				{
					client.Headers[HttpRequestHeader.ContentType] = "application/json";
					return host.GetType().Name + " " + client.UploadString("http://127.0.0.1:" + port + "/_vti_bin/Processes.svc/" + operation, body);
				}
			}
			catch (WebException ex)
			{
				return "error: " + ex.Status + " " + (ex.Response == null ? "" : new StreamReader(ex.Response.GetResponseStream()).ReadToEnd());
			}
			finally
			{
				host.Close();
			}
		}
	}

	public class FlowtimeControlsTests : IClassFixture<FlowtimePortalDomain>
	{
		readonly FlowtimePortalDomain domain;

		public FlowtimeControlsTests(FlowtimePortalDomain domain)
		{
			this.domain = domain;
		}

		[Fact]
		public void PortalProcessesServiceAnswersItsCategoriesOverHttp()
		{
			string answer = domain.Probe.Post("GetCategories", "{}");

			Assert.StartsWith("MultipleBaseAddressWebServiceHost ", answer);
			Assert.Contains("All processes", answer);
			Assert.Contains("Finance", answer);
			Assert.Contains("Travel", answer);
		}
	}
}

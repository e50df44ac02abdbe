using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Reporting.WebForms;
using SelleZo.Sequence.Flowtime.Controls;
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
			site = TestSites.New("ftc");

			TestEngines.WriteConfiguration(Path.Combine(site, "web.config"), TestEngines.ServicesSection
				+ "<section name=\"web\" type=\"SelleZo.Sequence.Web.Configuration.WebConfigurationSection, SelleZo.Sequence.Web\" />",
				"<sequence.engine>"
				+ "<services><add type=\"" + typeof(FlowtimeTestTemplates).AssemblyQualifiedName + "\" /></services>"
				+ "<web />"
				+ "</sequence.engine>");

			var config = Directory.CreateDirectory(Path.Combine(site, "Shared Resources", "Components", "Flowtime", "Config")).FullName;
			File.WriteAllText(Path.Combine(config, "Services.config"), "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"ft\"><section name=\"BusinessProcessesService\" type=\"SelleZo.Sequence.Flowtime.Services.Configuration.ServiceConfigurationSection, SelleZo.Sequence.Flowtime.Services\" /></sectionGroup>"
				+ "</configSections><ft><BusinessProcessesService ServiceType=\"SelleZo.Sequence.Flowtime.Services.Processes.ProcessesService, SelleZo.Sequence.Flowtime.Services\" /></ft></configuration>");

			Probe = (FlowtimePortalProbe)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(FlowtimePortalProbe), "/", site);
		}

		public FlowtimePortalProbe Probe { get; private set; }

		/// <summary>
		/// The domain stays: it opened a WCF service host, and Mono frees the code it made for the host's listener with
		/// the domain that made it, so a host opened after that (the jobs management test's) would crash the process.
		/// </summary>
		public void Dispose()
		{
			Directory.Delete(site, true);
		}
	}

	/// <summary>
	/// Runs inside <see cref="FlowtimePortalDomain"/>: starts the engine as the web module does, opens
	/// the host the portal's processes service activator makes on 127.0.0.1, and posts to it over HTTP.
	/// </summary>
	public sealed class FlowtimePortalProbe : SiteProbe
	{
		/// <summary>
		/// Renders the report widget for a report whose definition a report folder on 127.0.0.1
		/// serves, with the widget's stored dimensions and the request's "parameter_rv_" values;
		/// returns the page.
		/// </summary>
		public string RenderReport(string rdl, string query, string[][] dimensions)
		{
			var engine = WorkflowEngineHttpModule.Engine;
			var server = new HttpListener();
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			server.Prefixes.Add("http://127.0.0.1:" + port + "/ReportServer/");
			server.Start();
			var serving = new Thread(() =>
			{
				HttpListenerContext context;
				try { context = server.GetContext(); }
				catch (HttpListenerException) { return; }
				// The report server's URL access: the report's path, then the command.
				byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.Query.StartsWith("?/Sales/Orders&rs:Command=GetReportDefinition") ? rdl : "");
				context.Response.StatusCode = body.Length > 0 ? 200 : 404;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			});
			serving.Start();
			try
			{
				var widget = new ReportWidget { ID = "visual", ReportServerUrl = "http://127.0.0.1:" + port + "/ReportServer", ReportPath = "Sales/Orders", ReportHeight = "400px" };
				foreach (var d in dimensions)
					widget.Dimensions.Add(new FilterValues(d[0], d.Skip(1).ToArray()));
				var output = new StringWriter();
				HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Report.aspx", query, output));
				new ReportPage(widget).ProcessRequest(HttpContext.Current);
				HttpContext.Current.Response.Flush();
				return output.ToString();
			}
			catch (Exception ex)
			{
				return "error: " + ex;
			}
			finally
			{
				HttpContext.Current = null;
				serving.Join(5000);
				server.Close();
			}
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

	/// <summary>The report widget as its user control holds it: a panel and a report viewer.</summary>
	public sealed class ReportWidget : VisualControl
	{
		protected override void OnInit(EventArgs e)
		{
			visualPanel = new Panel { ID = "visualPanel" };
			reportViewer = new ReportViewer { ID = "rv" };
			visualPanel.Controls.Add(reportViewer);
			Controls.Add(visualPanel);
			base.OnInit(e);
		}
	}

	/// <summary>A page that renders one report widget outside a server form.</summary>
	public sealed class ReportPage : Page
	{
		readonly Control control;

		public ReportPage(Control control)
		{
			this.control = control;
		}

		public override void VerifyRenderingInServerForm(Control control)
		{
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Mono fills the request's server variables into Params as they are first read, which
			// would change the collection under the widget's enumeration; they are read once here.
			foreach (string key in Request.Params.AllKeys)
			{
				var value = Request.Params[key];
			}
			Controls.Add(control);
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

		[Fact]
		public void ReportWidgetSendsOnlyTheParametersTheReportDeclares()
		{
			string rdl = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition\"><ReportParameters>"
				+ "<ReportParameter Name=\"Region\"><DataType>String</DataType><MultiValue>true</MultiValue></ReportParameter>"
				+ "<ReportParameter Name=\"Year\"><DataType>String</DataType></ReportParameter>"
				+ "<ReportParameter Name=\"Owner\"><DataType>String</DataType><Nullable>true</Nullable></ReportParameter>"
				+ "<ReportParameter Name=\"HeightParameter\"><DataType>String</DataType></ReportParameter>"
				+ "</ReportParameters></Report>";
			string page = domain.Probe.RenderReport(rdl, "parameter_visual_rv_Year=2020;2021",
				new[] { new[] { "Region", "North", "South" }, new[] { "Owner", "" }, new[] { "Unknown", "x" } });

			Assert.DoesNotContain("error:", page);
			var src = System.Text.RegularExpressions.Regex.Match(page, "<iframe src=\"([^\"]*)\"").Groups[1].Value;
			Assert.Contains("/ReportServer?/Sales/Orders&amp;rs:Command=Render", src);
			// A multi-value parameter takes every value, a single-value one only the first; an empty
			// value of a nullable one goes as null; a dimension the report lacks is left out.
			Assert.Contains("Region=North&amp;Region=South", src);
			Assert.Contains("Year=2020", src);
			Assert.DoesNotContain("2021", src);
			Assert.Contains("Owner:isnull=true", src);
			Assert.Contains("HeightParameter=400px", src);
			Assert.DoesNotContain("Unknown", src);
		}
	}
}

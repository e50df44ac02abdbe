using System;
using System.IO;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Runtime.Web.UI.WebControls;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// An ASP.NET application domain over a portal site: the engine lists the test's resources
	/// provider, and the portal's command folder holds a command document with the portal menu.
	/// </summary>
	public sealed class RuntimeWebUIDomain : IDisposable
	{
		readonly string site;

		public RuntimeWebUIDomain()
		{
			site = TestSites.New("rt");

			TestEngines.WriteConfiguration(Path.Combine(site, "web.config"), TestEngines.ServicesSection, "<sequence.engine>"
				+ "<services><add type=\"" + typeof(FlowtimeTestTemplates).AssemblyQualifiedName + "\" /></services>"
				+ "</sequence.engine>");

			var commands = Directory.CreateDirectory(Path.Combine(site, "Shared Resources", "Components", "Flowtime", "Config", "Portal", "Commands")).FullName;
			File.WriteAllText(Path.Combine(commands, "Portal.Config"), "<?xml version=\"1.0\"?>"
				+ "<Commands xmlns=\"http://schemas.sellezo.com/sequence/2013/01/ui/commands\" name=\"sq.ui.commands.ft.portal\">"
				+ "<Menu Id=\"MainMenu\">"
				+ "<ToolBarItem Text=\"{$resources.All}\" CssClass=\"selected\"><Command><OpenWindowCommand Url=\"~/Pages/ProcessesList.aspx\" Name=\"_self\" /></Command></ToolBarItem>"
				+ "<ToolBarItem Text=\"{$resources.Start}\"><Command><InvokeCommand Id=\"start\" /></Command></ToolBarItem>"
				+ "</Menu></Commands>");

			Probe = (RuntimeWebUIProbe)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(RuntimeWebUIProbe), "/", site);
		}

		public RuntimeWebUIProbe Probe { get; private set; }

		public void Dispose()
		{
			TestSites.Close(Probe);
			Directory.Delete(site, true);
		}
	}

	/// <summary>
	/// Runs inside <see cref="RuntimeWebUIDomain"/>: starts the engine as the web module does and
	/// renders a master page's portal menu within a request.
	/// </summary>
	public sealed class RuntimeWebUIProbe : SiteProbe
	{
		public string RenderMenu(string menuId)
		{
			var engine = WorkflowEngineHttpModule.Engine;
			HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
			try
			{
				var page = new Page { AppRelativeVirtualPath = "~/Default.aspx" };
				var menu = new PortalMenu { ID = "Menu", MenuId = menuId };
				page.Controls.Add(menu);
				var html = new StringWriter();
				menu.RenderControl(new HtmlTextWriter(html, string.Empty));
				return html.ToString().Replace("\r", "").Replace("\n", "");
			}
			catch (Exception ex)
			{
				return "error: " + ex;
			}
			finally
			{
				HttpContext.Current = null;
			}
		}
	}

	public class RuntimeWebUITests : IClassFixture<RuntimeWebUIDomain>
	{
		readonly RuntimeWebUIDomain domain;

		public RuntimeWebUITests(RuntimeWebUIDomain domain)
		{
			this.domain = domain;
		}

		/// <summary>
		/// The portal menu lists the items of the menu its id names in the portal command set, in
		/// order, with their texts from the engine's global resources and their windows' pages.
		/// </summary>
		[Fact]
		public void PortalMenuRendersTheCommandDocumentsMenu()
		{
			var html = domain.Probe.RenderMenu("MainMenu");
			Assert.Equal("<ul id=\"Menu\"><li class=\"selected\"><a href=\"/Pages/ProcessesList.aspx\" target=\"_self\">All processes</a></li>"
				+ "<li><a href=\"#\">Start</a></li></ul>", html);
		}
	}
}

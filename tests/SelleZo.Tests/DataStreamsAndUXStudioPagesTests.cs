using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.DataStreams.Design.Views.Dashboards;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The KPI window of the data streams designer's site (DashboardSuiteKPI.aspx's markup: its wizard form and page holding
	/// DashboardSuiteKPIEditor.ascx) on a page class that serves the designer's host of the stream its query names and opens
	/// the editor on the KPI its query names, or on a new one, as the designer's own KPI page does. (The designer's own
	/// wizard pages are studio pages: they open only in the studio's licensed application.)
	/// </summary>
	public class DashboardSuiteKpiWindow : Page, IComponentPage
	{
		ComponentDesignerHost host;

		public ComponentDesignerHost Host
		{
			get { return host ?? (host = new ComponentDesignerHost(Context, "dataStreamId=" + Request.QueryString["dataStreamId"], new System.ComponentModel.Design.ServiceContainer())); }
		}

		public IComponentDesignerView View { get { return null; } }
		public SelleZo.Sequence.ComponentModel.WebDesignerWindowType WindowType { get { return SelleZo.Sequence.ComponentModel.WebDesignerWindowType.WizardWindow; } }

		protected override void OnLoad(EventArgs e)
		{
			if (!IsPostBack)
			{
				var options = new DashboardSuiteKPIWizardOptions(this, Request.Url.Query);
				var editor = ((WizardForm)FindControl("WizardForm")).ActivePage.FindControl<DashboardSuiteKPIEditor>("DashboardSuiteKPIEditor");
				if (!options.IsNew)
					editor.KPI = editor.Component.Kpis.FirstOrDefault(k => k.Id == options.KPIId);
				editor.IsNew = options.IsNew;
			}
			base.OnLoad(e);
		}
	}

	public sealed partial class DataStreamsDesignerProbe
	{
		const string KpiWindowPath = "~/Web/UI/Analytics/Views/Dashboards/DashboardSuiteKPI.aspx";

		/// <summary>
		/// Saves the orders data stream (as DataStreamsProbe does) with a KPI "Volume" of one segment "Low" (ending at 10).
		/// Returns the ids of the stream, its view and the KPI.
		/// </summary>
		public Guid[] DefineVolume()
		{
			var volume = new SelleZo.Sequence.DataStreams.Kpi { Name = "Volume" };
			volume.Segments.Add(new SelleZo.Sequence.DataStreams.KpiSegment { Name = "Low", MaximumValue = 10 });
			return new DataStreamsProbe().DefineOrdersStream(dataStream => dataStream.Kpis.Add(volume)).Concat(new[] { volume.Id }).ToArray();
		}

		/// <summary>The names of the stored KPI's segments.</summary>
		public string[] StoredSegments(Guid[] ids)
		{
			return InSession(ids[0], Person(7, true), (engine, session) => session.DataStream.Kpis[ids[2]].Segments.Select(s => s.Name).ToArray());
		}

		/// <summary>
		/// Processes the KPI window of the site's markup with the query given, over the stored stream, with a GET or a
		/// POST of the form given, as a developer; returns what it wrote.
		/// </summary>
		public string KpiWindow(Guid[] ids, string query, string form)
		{
			string window = HostingEnvironment.MapPath(KpiWindowPath);
			if (!File.Exists(window))
			{
				string markup = Path.Combine(TestSites.Repository(), "sites", "DataStreams", "Web", "UI", "Analytics", "Views", "Dashboards");
				Directory.CreateDirectory(Path.GetDirectoryName(window));
				File.Copy(Path.Combine(markup, "DashboardSuiteKPIEditor.ascx"), Path.Combine(Path.GetDirectoryName(window), "DashboardSuiteKPIEditor.ascx"));
				File.WriteAllText(window, Regex.Replace(File.ReadAllText(Path.Combine(markup, "DashboardSuiteKPI.aspx")), "Inherits=\"[^\"]*\"", "Inherits=\"" + typeof(DashboardSuiteKpiWindow).FullName + ", SelleZo.Tests\""));
			}
			return InSession(ids[0], Person(7, true), (engine, session) =>
			{
				var output = new StringWriter();
				string path = KpiWindowPath.Substring(2);
				query = "dataStreamId=" + ids[0].ToString("N") + "&" + query;
				var context = new HttpContext(form == null ? new SimpleWorkerRequest(path, query, output) : new FormPost(path, query, form, output));
				HttpContext.Current = context;
				try
				{
					((IHttpHandler)BuildManager.CreateInstanceFromVirtualPath(KpiWindowPath, typeof(Page))).ProcessRequest(context);
					context.Response.Flush();
					return output.ToString();
				}
				catch (HttpException ex)
				{
					throw new InvalidOperationException(ex.ToString());
				}
			});
		}
	}

	public class DataStreamsAndUXStudioPagesTests : IClassFixture<DataStreamsDesignerDomain>
	{
		readonly DataStreamsDesignerProbe streams;

		public DataStreamsAndUXStudioPagesTests(DataStreamsDesignerDomain domain)
		{
			streams = domain.Probe;
		}

		static string Name(string page, string id)
		{
			return Regex.Match(page, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}

		static string[] Values(string page, string id)
		{
			return Regex.Matches(page, "<input[^>]*name=\"[^\"]*\\$" + id + "\"[^>]*>").Cast<Match>().Select(m => HttpUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value)).ToArray();
		}

		/// <summary>
		/// The KPI window of the query posted back by its add link, with the page's text boxes as it wrote them but for the
		/// fields given ("name=value").
		/// </summary>
		string AddSegment(Guid[] ids, string query, string page, params string[] fields)
		{
			var boxes = Regex.Matches(page, "<input[^>]*type=\"text\"[^>]*>").Cast<Match>()
				.Select(m => new[] { Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value, Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value })
				.Concat(fields.Select(f => f.Split('='))).GroupBy(f => f[0])
				.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(HttpUtility.HtmlDecode(f.Last()[1])));
			return streams.KpiWindow(ids, query, TestSites.PostBack(page, boxes.Concat(new[] { Uri.EscapeDataString(Name(page, "AddSegment")) + "=Add+segment" }).ToArray()));
		}

		[Fact]
		public void TheKpiEditorsAddLinkAddsASegmentAndItsValidatorRefusesTwoSegmentsOfOneName()
		{
			const string refused = "Segment names must be unique.";
			Guid[] ids = streams.DefineVolume();
			string volume = "value=" + ids[2];

			string added = AddSegment(ids, volume, streams.KpiWindow(ids, volume, null));
			Assert.Equal(new[] { "Low", "Segment 1" }, Values(added, "nameTextBox"));
			Assert.DoesNotContain(refused, added);

			// The added segment renamed "Low" (ending at 20) in its row's boxes.
			string[] row = Regex.Matches(added, "name=\"([^\"]*\\$)nameTextBox\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
			string renamed = AddSegment(ids, volume, added, row[1] + "nameTextBox=Low", row[1] + "maximumValueTextBox=20");
			Assert.Contains(refused, renamed);
			Assert.Equal(new[] { "Low", "Low", "Segment 1" }, Values(renamed, "nameTextBox"));
			Assert.Equal(new[] { "Low" }, streams.StoredSegments(ids));
		}
	}

	/// <summary>
	/// The studio's site (its markup and Global) over the tests' memory stores with the form designer's options (077's
	/// FormDesignerOptionService as the "UXStudio" page's) kept per user.
	/// </summary>
	public sealed class UXStudioSite : StudioTestSite<StudioProbe>
	{
		public UXStudioSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemoryDesignerOptionDataProvider, SystemDatabase\" designers=\"UXStudio="
				+ typeof(SelleZo.Sequence.UXStudio.DesignerOption.FormDesignerOptionService).AssemblyQualifiedName + "\" />")
		{
		}
	}

	public sealed partial class StudioProbe
	{
		/// <summary>The developer's form designer options named, as "name=value".</summary>
		public string[] FormDesignerOptions(params string[] names)
		{
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
			{
				DesignerOptionServiceBase options = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IDesignerOptionServiceWrapper>().GetFormDesigner();
				return names.Select(name => name + "=" + options.GetOptionValue(name)).ToArray();
			}
		}
	}

	public class UXStudioPagesTests : IClassFixture<UXStudioSite>
	{
		readonly StudioProbe studio;

		public UXStudioPagesTests(UXStudioSite site)
		{
			studio = site.Probe;
		}

		static string Name(string page, string id)
		{
			return Uri.EscapeDataString(Regex.Match(page, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value);
		}

		/// <summary>
		/// 077's grid wizard can't be finished here: its page keeps the grid as markup through the design surface, which Mono's
		/// System.Design can't set up (ControlPersister, ControlParser and ControlDesigner.InvokeTransactedChange throw
		/// NotImplementedException). The form designer's settings wizard shows its Finish button, wired in the same way.
		/// </summary>
		[Fact]
		public void TheDesignerSettingsWizardsFinishButtonStoresTheCustomModeWithItsSettings()
		{
			const string wizard = "~/Web/UI/UXStudio/Views/AspMarkup/DesignerOptions/CustomDesignerSettingsWizard.aspx";
			string page = studio.ProcessPage(wizard, "");
			string list = Name(page, "SelectDesignerSettingsDropDownList");

			// The list posts back when the mode changes, and the custom settings open with the stored options.
			string custom = studio.PostPage(wizard, "", TestSites.PostBack(page, "__EVENTTARGET=" + list, list + "=2"));
			studio.PostPage(wizard, "", TestSites.PostBack(custom, list + "=2", Name(custom, "AutoRegDataManagerCheckBox") + "=on",
				Name(custom, "DisplayNonVisualControlsCheckBox") + "=on", Name(custom, "FinishButton") + "=Finish"));

			Assert.Equal(new[] { "DisplayMode=2", "AutoRegisterWithDataManager=True", "DisplayNonVisualControls=True", "AutoManageDataSource=False" },
				studio.FormDesignerOptions("DisplayMode", "AutoRegisterWithDataManager", "DisplayNonVisualControls", "AutoManageDataSource"));
		}
	}
}

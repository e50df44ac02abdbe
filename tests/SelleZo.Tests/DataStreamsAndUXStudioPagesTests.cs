using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.UI;
using SelleZo.Sequence.DataStreams.Design.Views.Dashboards;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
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
		/// Saves the orders data stream (as DataStreamsProbe does) with a KPI "Volume" whose two segments (ending at 10 and
		/// 20) share the name "Low". Returns the ids of the stream, its view and the KPI.
		/// </summary>
		public Guid[] DefineVolume()
		{
			var volume = new SelleZo.Sequence.DataStreams.Kpi { Name = "Volume" };
			volume.Segments.Add(new SelleZo.Sequence.DataStreams.KpiSegment { Name = "Low", MaximumValue = 10 });
			volume.Segments.Add(new SelleZo.Sequence.DataStreams.KpiSegment { Name = "Low", MaximumValue = 20 });
			return new DataStreamsProbe().DefineOrdersStream(dataStream => dataStream.Kpis.Add(volume)).Concat(new[] { volume.Id }).ToArray();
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

		/// <summary>The KPI window of the query posted back by its add link.</summary>
		string AddSegment(Guid[] ids, string query, string page)
		{
			return streams.KpiWindow(ids, query, TestSites.PostBack(page, Uri.EscapeDataString(Name(page, "AddSegment")) + "=Add+segment"));
		}

		[Fact]
		public void TheKpiEditorsAddLinkAddsASegmentAndItsValidatorRefusesTwoSegmentsOfOneName()
		{
			const string refused = "Segment names must be unique.";
			Guid[] ids = streams.DefineVolume();

			string added = AddSegment(ids, "isNew=1", streams.KpiWindow(ids, "isNew=1", null));
			Assert.Equal(new[] { "Segment 1" }, Values(added, "nameTextBox"));
			added = AddSegment(ids, "isNew=1", added);
			Assert.Equal(new[] { "Segment 1", "Segment 2" }, Values(added, "nameTextBox"));
			Assert.DoesNotContain(refused, added);

			// 022's grid doesn't build its rows again on a postback, so a name typed into a row doesn't reach the
			// editor; the stored KPI "Volume" holds two segments named "Low".
			string volume = "value=" + ids[2];
			Assert.Contains(refused, AddSegment(ids, volume, streams.KpiWindow(ids, volume, null)));
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The studio's site (<see cref="StudioSite.Configure"/>) whose definition store registers the dashboards a
	/// workflow space holds (044's extension, which the analytics designer's dashboard part lists and adds to).
	/// </summary>
	public sealed class AnalyticsStudioSite : StudioTestSite<StudioProbe>
	{
		public AnalyticsStudioSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity))
				+ "\" extensionTypes=\"" + typeof(WorkflowSpaceDashboardExtension).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />")
		{
		}
	}

	public sealed partial class StudioProbe
	{
		/// <summary>
		/// A page holding one of the site's user controls (its markup) in its form, with a script manager, and an OK
		/// button that saves the data model designer's parameters editor as its wizard does; it serves the data
		/// model the designer's controls read from their page.
		/// </summary>
		sealed class ControlPage : Page, SelleZo.Sequence.Design.Web.UI.Extensions.IDataModel
		{
			readonly string controlPath;

			public ControlPage(string controlPath, EntityDataModel dataModel)
			{
				this.controlPath = controlPath;
				AppRelativeVirtualPath = "~/Part.aspx";
				// As the parameters wizard's page has it: the editor's grid links its rows' selection while it prerenders.
				EnableEventValidation = false;
				DataModel = dataModel;
				if (dataModel != null)
					EntityModelFactory = new DesigntimeEntityModelFactory(dataModel, new System.ComponentModel.Design.ServiceContainer());
			}

			public EntityDataModel DataModel { get; private set; }
			public DesigntimeEntityModelFactory EntityModelFactory { get; private set; }
			public Control Part { get; private set; }
			public string[] SavedParameters { get; private set; }

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				var form = new HtmlForm { ID = "form1" };
				Controls.Add(form);
				form.Controls.Add(new ScriptManager());
				Part = LoadControl(controlPath);
				Part.ID = "Part";
				form.Controls.Add(Part);
				var ok = new Button { ID = "OkButton", Text = "OK" };
				ok.Click += (sender, args) =>
				{
					if (!IsValid)
						return;
					var editor = (ServiceDataSourceParametersEditor)Part;
					editor.Save();
					SavedParameters = EntityModelFactory.Builder.Container.GetQuery(editor.QueryName).Parameters.Select(p => p.Name).ToArray();
				};
				form.Controls.Add(ok);
			}

			protected override void OnLoad(EventArgs e)
			{
				// As the parameters wizard does on its first request: the editor edits the query its options name.
				var editor = Part as ServiceDataSourceParametersEditor;
				if (!IsPostBack && editor != null)
					editor.QueryName = "Orders";
				base.OnLoad(e);
			}

			/// <summary>The IDs of the page's validators that refused what was posted (they leave the page as it unloads).</summary>
			public string Refused { get; private set; }

			protected override void OnPreRenderComplete(EventArgs e)
			{
				base.OnPreRenderComplete(e);
				Refused = string.Join(" ", Validators.OfType<BaseValidator>().Where(v => !v.IsValid).Select(v => v.ID));
			}
		}

		/// <summary>
		/// Processes the page for the developer with a GET of the query, or a POST of the form; returns what it wrote.
		/// </summary>
		static string Run(ControlPage page, string query, string form)
		{
			var output = new StringWriter();
			var context = new HttpContext(form == null ? new SimpleWorkerRequest("Part.aspx", query, output) : new FormPost("Part.aspx", query, form, output));
			HttpContext.Current = context;
			try
			{
				using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), false))
				{
					((IHttpHandler)page).ProcessRequest(context);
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

		/// <summary>The posted name of the control the page wrote whose ID ends so.</summary>
		static string Name(string html, string id)
		{
			return Regex.Match(html, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}

		/// <summary>The page's form posted back by a click on its link of the ID (its __doPostBack) with the fields given.</summary>
		static string Click(string html, string id, params string[] fields)
		{
			string target = Regex.Match(html, "__doPostBack\\((?:'|&#39;)([^'&]*\\$" + id + ")").Groups[1].Value;
			return Regex.Replace(TestSites.PostBack(html, fields), "(^|&)__EVENTTARGET=[^&]*", "") + "&__EVENTTARGET=" + Uri.EscapeDataString(target);
		}

		/// <summary>
		/// The dashboard part of the analytics designer (~/Web/UI/Analytics/DashboardPart.ascx) for the space of a new
		/// workflow: types each name in the new dashboard's box and clicks its create button, a postback each. Returns,
		/// a name each, "name: the validators that refused it", then the names of the dashboards the space stores.
		/// </summary>
		public string[] CreateDashboardsThroughThePart(string workflow, params string[] names)
		{
			var definitions = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
			Guid spaceId = definitions.GetWorkflow(AddWorkflow(workflow)).Space.Id;
			string query = "WorkflowSpaceId=" + spaceId;
			var results = new List<string>();
			string html = Run(new ControlPage("~/Web/UI/Analytics/DashboardPart.ascx", null), query, null);
			foreach (string name in names)
			{
				var page = new ControlPage("~/Web/UI/Analytics/DashboardPart.ascx", null);
				html = Run(page, query, TestSites.PostBack(html, Name(html, "NewDashboardNameTextBox") + "=" + Uri.EscapeDataString(name), Name(html, "CreateDashboardButton") + "=Create"));
				results.Add(name + ": " + page.Refused);
			}
			results.Add(string.Join(" ", definitions.GetWorkflowSpace(spaceId).Extensions.Find<IWorkflowSpaceDashboardExtension>().Dashboards.Select(d => d.Name)));
			return results.ToArray();
		}

		/// <summary>
		/// The data model designer's service parameters editor (~/Web/UI/Extensions/DataModel/ServiceDataSourceParametersEditor.ascx)
		/// over the query Orders: clicks its add link twice, saving after the first (the parameters the query then
		/// has), and gives the second parameter the first one's name before saving again (the validators that refused it).
		/// </summary>
		public string[] AddParametersThroughTheEditor()
		{
			const string path = "~/Web/UI/Extensions/DataModel/ServiceDataSourceParametersEditor.ascx";
			var model = new EntityDataModel
			{
				EntityModelFragment = "<EntityModelFragment Version=\"1.0\" xmlns=\"http://pmnsoft.com/sequence/2010/11/data/modeling\"><EntityContainer Namespace=\"ref:Self\">"
				+ "<EntityDataSource Name=\"Orders\" TypeKind=\"Table\" /><EntityType Name=\"Order\" DataSource=\"Orders\"><EntityProperty Name=\"Id\" TypeKind=\"Int32\" IsPrimaryKey=\"true\" /></EntityType>"
				+ "<EntityQuery Name=\"Orders\" ElementType=\"Order\" DataSource=\"Orders\" TypeKind=\"Table\" /></EntityContainer></EntityModelFragment>"
			};
			var results = new List<string>();
			string html = Run(new ControlPage(path, model), "", null);
			html = Run(new ControlPage(path, model), "", Click(html, "AddNewParameterLinkButton"));
			var page = new ControlPage(path, model);
			html = Run(page, "", TestSites.PostBack(html, Name(html, "NameTextBox") + "=parameter1", "OkButton=OK"));
			results.Add(string.Join(" ", page.SavedParameters ?? new string[0]));

			html = Run(new ControlPage(path, model), "", Click(html, "AddNewParameterLinkButton"));
			string[] rows = Regex.Matches(html, "name=\"([^\"]*\\$NameTextBox)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
			page = new ControlPage(path, model);
			Run(page, "", TestSites.PostBack(html, rows[0] + "=parameter1", rows[1] + "=parameter1", "OkButton=OK"));
			results.Add(string.Join(" ", rows.Length, page.SavedParameters == null ? "not saved" : "saved", page.Refused));
			return results.ToArray();
		}
	}

	public class AnalyticsAndDataModelPagesTests : IClassFixture<AnalyticsStudioSite>
	{
		readonly AnalyticsStudioSite site;

		public AnalyticsAndDataModelPagesTests(AnalyticsStudioSite site)
		{
			this.site = site;
		}

		[Fact]
		public void TheDashboardPartCreatesADashboardAndRefusesATakenName()
		{
			string[] results = site.Probe.CreateDashboardsThroughThePart("Orders", "Sales", "sales");

			Assert.Equal(new[] { "Sales: ", "sales: DashboardNameExistsValidator", "Sales" }, results);
		}

		[Fact]
		public void TheParametersEditorAddsAParameterAndRefusesASecondOfTheSameName()
		{
			string[] results = site.Probe.AddParametersThroughTheEditor();

			Assert.Equal("parameter1", results[0]);
			Assert.Equal("2 not saved ParameterNameUniqueValidator ParameterNameUniqueValidator", results[1]);
		}
	}
}

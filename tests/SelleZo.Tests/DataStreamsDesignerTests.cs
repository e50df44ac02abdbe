using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Newtonsoft.Json.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.DataStreams.Design;
using SelleZo.Sequence.DataStreams.Design.Contracts;
using SelleZo.Sequence.DataStreams.Design.Runtime;
using SelleZo.Sequence.DataStreams.Design.Views.Visuals;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// An ASP.NET application domain like <see cref="DataStreamsDomain"/> whose engine also lists the data streams
	/// designer's engine service (035) and the authorization service over the tests' permissions store, with the
	/// same in-memory package store and the test's table of orders.
	/// </summary>
	public sealed class DataStreamsDesignerDomain : DataStreamsSite<DataStreamsDesignerProbe>
	{
		public DataStreamsDesignerDomain()
			: base("sz-streams-design-",
				"<add type=\"SelleZo.Sequence.Security.AuthorizationService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.DataStreams.Design.DataStreamDesigntimeService, SelleZo.Sequence.DataStreams.Design\" />",
				"<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />")
		{
		}
	}

	/// <summary>
	/// Runs inside <see cref="DataStreamsDesignerDomain"/>.
	/// </summary>
	public sealed partial class DataStreamsDesignerProbe : MarshalByRefObject, IDomainProbe
	{
		/// <summary>
		/// The table whose permissions open the data streams designer to a user who is neither administrator nor developer.
		/// </summary>
		static readonly Guid DesignerTable = new Guid("86093b5e-e112-481e-966a-49d536f9197e");

		static TestUser Person(int id, bool developer)
		{
			return new TestUser { UserId = id, UserName = developer ? "alice" : "bob", DisplayName = developer ? "alice" : "bob", IsDeveloper = developer };
		}

		/// <summary>
		/// Saves the orders data stream through the design service (as DataStreamsProbe does) with a grid visual over
		/// its view and a dashboard "Overview" holding one tile of that visual. Returns the ids of the stream and view.
		/// </summary>
		public Guid[] DefineSuite()
		{
			return new DataStreamsProbe().DefineOrdersStream(dataStream =>
			{
				var visual = new GridChartVisual { Name = "OrdersGrid", Title = "Orders", DataViewReference = new DataViewReference(dataStream.DataViews[0].Id) };
				dataStream.Visuals.Add(visual);
				var dashboard = new Dashboard { Name = "Overview" };
				dashboard.Tiles.Add(new Tile { Name = "OrdersTile", Visual = visual.Id, SizeX = 2, SizeY = 2 });
				dataStream.Dashboards.Add(dashboard);
			});
		}

		/// <summary>
		/// In a new engine, as <paramref name="user"/>, opens the stored stream in a designer session and returns what
		/// <paramref name="run"/> gives.
		/// </summary>
		static T InSession<T>(Guid dataStreamId, TestUser user, Func<IWorkflowEngine, IDataStreamDesignerSession, T> run)
		{
			System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(typeof(WorkflowEngine));
			try
			{
				using (SecurityManager.CreateContext(new AuthenticatedUser(user, user, null)))
				{
					string sessionKey = dataStreamId.ToString("N");
					IDataStreamDesignerSession session = engine.GetServiceWithCheck<IDataStreamDesigntimeService>().GetOrCreateDesignerSession(() => sessionKey, dataStreamId);
					return run(engine, session);
				}
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		/// <summary>
		/// Lists the data streams and opens the stored stream in a designer session of the designer's engine service
		/// (an edit context on it). Returns the names listed and the session's data views.
		/// </summary>
		public string[] ListAndOpen(Guid[] ids)
		{
			return InSession(ids[0], Person(7, true), (engine, session) =>
			{
				Assert.Equal(ids[0], session.DataStream.Id);
				string listed = string.Join(",", engine.GetServiceWithCheck<IDataStreamDefinitionService>().DataStreams.Select(s => s.Name));
				return new[] { listed, string.Join(",", session.DataStream.DataViews.Select(v => v.Name)) };
			});
		}

		/// <summary>
		/// Sends <paramref name="request"/> to the designer's session as the designer's web service
		/// (<see cref="SelleZo.Sequence.DataStreams.Design.DataStreamDesignService"/>) serves its data and dashboard
		/// operations, and returns the JSON the client receives. The operations themselves (GetDataAsync, GetDashboardLayoutAsync) can't be compiled under
		/// Mono, which lacks the WebFaultException they throw for an error status, so their own steps run here: the
		/// request handler of the session's stream with the designer's configuration (GetRequestHandler), the
		/// request, and the response written as JSON (CreateResponse).
		/// </summary>
		static string Serve(IDataStreamDesignerSession session, IRequest request, bool designtime, out int status)
		{
			if (designtime)
				request.Parameters[DataStreamDesigntimeParameterKeys.LoadDesigntimeConfiguration] = true;
			const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
			var handler = (IRequestHandler)typeof(SelleZo.Sequence.DataStreams.Design.DataStreamDesignService).GetMethod("GetRequestHandler", flags)
				.Invoke(null, new object[] { session.DataStream.Id.ToString("N"), request });
			IResponse response = handler.ProcessRequestAsync(request, CancellationToken.None).Result;
			status = response.Status;
			object content = response.Status == 200 ? response.Content : (object)response;
			var json = (Stream)typeof(SelleZo.Sequence.DataStreams.Design.DataStreamDesignService).GetMethod("CreateResponse", flags).Invoke(null, new[] { content });
			return new StreamReader(json).ReadToEnd();
		}

		/// <summary>
		/// Previews the stream's view (orders of at least <paramref name="min"/>) in the designer, as a developer or
		/// as a user whose table permission on the designer is <paramref name="access"/>. Returns the status and the
		/// JSON.
		/// </summary>
		public string[] Preview(Guid[] ids, string min, bool developer, TablePermissionAccess access)
		{
			var user = Person(developer ? 7 : 8, developer);
			return InSession(ids[0], user, (engine, session) =>
			{
				if (access != TablePermissionAccess.None)
					engine.GetServiceWithCheck<IAuthorizationService>().AddTablePermission(new TablePermission { Id = Guid.NewGuid(), TableGuid = DesignerTable, UserId = user.UserId, PermissionAccess = access });
				var request = new DataRequest();
				var view = new DataViewRequest { Id = ids[1], Name = "LargeOrders" };
				view.Parameters["min"] = min;
				request.DataViews.Add(view);
				int status;
				string json = Serve(session, request, true, out status);
				return new[] { status.ToString(CultureInfo.InvariantCulture), json };
			});
		}

		/// <summary>
		/// Adds to the stream in the designer's session a view of the orders whose amount is at least "min" or whose
		/// customer is "who", and previews it in the designer as a developer with those values. Returns the status
		/// and the JSON.
		/// </summary>
		public string[] PreviewEither(Guid[] ids, string min, string who)
		{
			return InSession(ids[0], Person(7, true), (engine, session) =>
			{
				var view = new EntityModelDataView
				{
					Name = "ChosenOrders",
					QueryName = "Orders",
					Where = "Amount >= @min || Customer == @who",
					DataSourceReference = new DataSourceReference(session.DataStream.DataSources[0].Id),
				};
				view.WhereParameters.Add(new RequestParameter { Name = "min", DataType = ParameterDataType.Decimal, IsRequired = true });
				view.WhereParameters.Add(new RequestParameter { Name = "who", DataType = ParameterDataType.String, IsRequired = true });
				session.DataStream.DataViews.Add(view);
				try
				{
					var request = new DataRequest();
					var viewRequest = new DataViewRequest { Id = view.Id, Name = view.Name };
					viewRequest.Parameters["min"] = min;
					viewRequest.Parameters["who"] = who;
					request.DataViews.Add(viewRequest);
					int status;
					string json = Serve(session, request, true, out status);
					return new[] { status.ToString(CultureInfo.InvariantCulture), json };
				}
				finally
				{
					session.DataStream.DataViews.Remove(view);
				}
			});
		}

		/// <summary>
		/// Renders the dashboard "Overview" as the designer's web service serves a dashboard (with the runtime's
		/// configuration: the design-time bindings are named by 034 under the maker's signed assembly name, which
		/// this build's assembly doesn't carry). Returns the status and the JSON.
		/// </summary>
		public string[] RenderDashboard(Guid[] ids)
		{
			// The site's default theme (its folder is not in the repository): the grid's skin, which the tile carries.
			string skin = System.Web.Hosting.HostingEnvironment.MapPath("~/Shared Resources/Components/DataStreams/Themes/Default/Visuals/Grid.json");
			Directory.CreateDirectory(Path.GetDirectoryName(skin));
			File.WriteAllText(skin, "{ \"skin\": \"plain\" }");
			return InSession(ids[0], Person(7, true), (engine, session) =>
			{
				int status;
				string json = Serve(session, new DashboardRequest { Name = "Overview" }, false, out status);
				return new[] { status.ToString(CultureInfo.InvariantCulture), json };
			});
		}

		/// <summary>
		/// A wizard window over the designer's session: the page holds the designer host of the stream named by
		/// its query, as the designer's wizard pages do, and the dashboard filters editor of the site's markup.
		/// (The designer's own wizard pages are studio pages: they open only in the studio's licensed application.)
		/// </summary>
		sealed class FiltersWindow : System.Web.UI.Page, SelleZo.Sequence.Design.Web.UI.IComponentPage
		{
			public const string EditorPath = "~/Web/UI/Analytics/Views/Dashboards/DashboardSuiteFiltersEditor.ascx";

			public FiltersWindow(Guid dataStreamId)
			{
				// Where the designer's filters wizard stands (its page resolves its links from there).
				AppRelativeVirtualPath = "~/Web/UI/Analytics/Views/Dashboards/DashboardSuiteFilters.aspx";
				Host = new SelleZo.Sequence.Design.Web.ComponentDesignerHost(System.Web.HttpContext.Current, "dataStreamId=" + dataStreamId.ToString("N"), new System.ComponentModel.Design.ServiceContainer());
			}

			public SelleZo.Sequence.Design.Web.ComponentDesignerHost Host { get; private set; }
			public SelleZo.Sequence.Design.Web.IComponentDesignerView View { get { return null; } }
			public SelleZo.Sequence.ComponentModel.WebDesignerWindowType WindowType { get { return SelleZo.Sequence.ComponentModel.WebDesignerWindowType.WizardWindow; } }
			public System.Web.UI.Control Editor { get; private set; }

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				var form = new System.Web.UI.HtmlControls.HtmlForm();
				Controls.Add(form);
				form.Controls.Add(new System.Web.UI.ScriptManager());
				Editor = LoadControl(EditorPath);
				form.Controls.Add(Editor);
			}
		}

		/// <summary>
		/// Adds two number filters to the stream in the designer's session, one named and one with no name, opens
		/// the dashboard filters editor on it and checks each row's name as the page's validation does. Returns, a
		/// row each, whether its name passed and the message given.
		/// </summary>
		public string[] CheckFilterNames(Guid[] ids)
		{
			string editor = System.Web.Hosting.HostingEnvironment.MapPath(FiltersWindow.EditorPath);
			Directory.CreateDirectory(Path.GetDirectoryName(editor));
			File.Copy(Path.Combine(TestSites.Repository(), "sites", "DataStreams", "Web", "UI", "Analytics", "Views", "Dashboards", "DashboardSuiteFiltersEditor.ascx"), editor, true);

			return InSession(ids[0], Person(7, true), (engine, session) =>
			{
				session.DataStream.DashboardFilters.Add(new NumericDashboardFilter { Name = "MinAmount", Alias = "Minimum", Order = 0 });
				session.DataStream.DashboardFilters.Add(new NumericDashboardFilter { Name = "", Alias = "Maximum", Order = 1 });

				var window = new FiltersWindow(ids[0]);
				((System.Web.IHttpHandler)window).ProcessRequest(System.Web.HttpContext.Current);

				var grid = (SelleZo.Rad.Web.UI.RadGrid)window.Editor.FindControl("FiltersGrid");
				return grid.MasterTableView.Items.Cast<System.Web.UI.Control>().Select(row =>
				{
					var validator = (System.Web.UI.WebControls.RequiredFieldValidator)row.FindControl("NameValidator");
					validator.Validate();
					return validator.IsValid + ": " + validator.ErrorMessage;
				}).ToArray();
			});
		}

		public void Unload()
		{
			System.Web.HttpRuntime.UnloadAppDomain();
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	public class DataStreamsDesignerTests : IClassFixture<DataStreamsDesignerDomain>
	{
		readonly DataStreamsDesignerProbe probe;
		static Guid[] ids;

		public DataStreamsDesignerTests(DataStreamsDesignerDomain domain)
		{
			probe = domain.Probe;
			if (ids == null)
				ids = probe.DefineSuite();
		}

		[Fact]
		public void SavedDataStreamIsListedAndOpensInADesignerSession()
		{
			string[] result = probe.ListAndOpen(ids);

			Assert.Equal("Sales", result[0]);
			Assert.Equal("LargeOrders", result[1]);
		}

		[Fact]
		public void PreviewShowsTheViewsRowsFromTheTable()
		{
			string[] result = probe.Preview(ids, "100", true, TablePermissionAccess.None);

			Assert.True(result[0] == "200", result[1]);
			var view = (JObject)JArray.Parse(result[1]).Single();
			Assert.Equal(200, (int)view["status"]);
			var rows = (JArray)view["data"];
			Assert.Equal(new[] { 7, 9 }, rows.Select(r => (int)r["Id"]));
			Assert.Equal(new[] { "ACME", "Crane" }, rows.Select(r => (string)r["Customer"]));
		}

		[Fact]
		public void PreviewNeedsWritePermissionOnTheDesignerTable()
		{
			string[] allowed = probe.Preview(ids, "100", false, TablePermissionAccess.Write);
			Assert.True(allowed[0] == "200", allowed[1]);

			string[] refused = probe.Preview(ids, "100", false, TablePermissionAccess.Read);
			Assert.Equal("403", refused[0]);
			Assert.Contains("permission", (string)JObject.Parse(refused[1])["statusDescription"], StringComparison.OrdinalIgnoreCase);
		}

		[Fact]
		public void PreviewKeepsRowsThatMatchEitherSideOfAnOr()
		{
			string[] result = probe.PreviewEither(ids, "200", "Bolt");

			Assert.True(result[0] == "200", result[1]);
			var view = (JObject)JArray.Parse(result[1]).Single();
			Assert.True((int)view["status"] == 200, result[1]);
			Assert.Equal(new[] { 7, 8 }, ((JArray)view["data"]).Select(r => (int)r["Id"]));
		}

		[Fact]
		public void DashboardRendersItsVisualsTile()
		{
			string[] result = probe.RenderDashboard(ids);

			Assert.True(result[0] == "200", result[1]);
			var dashboard = JObject.Parse(result[1]);
			Assert.Equal("Overview", (string)dashboard["name"]);
			var tile = (JObject)dashboard["tiles"].Single();
			Assert.Equal("OrdersTile", (string)tile["name"]);
			Assert.Equal("OrdersGrid", (string)tile["visual"]["name"]);
			Assert.Equal("Grid", (string)tile["visual"]["type"]);
			Assert.Equal(ids[1], (Guid)tile["visual"]["dataView"]["id"]);
		}

		[Fact]
		public void FilterWithNoNameIsRefusedWithTheDesignersMessage()
		{
			string[] rows = probe.CheckFilterNames(ids);

			Assert.Equal(new[] { "True: Filter name is required.", "False: Filter name is required." }, rows);
		}

		[Fact]
		public void FilterRowsSaveAsTheWhereClauseTheyAreReadBackFrom()
		{
			// What the table filters editor saves for two rows (Amount >= a dashboard filter's value, Customer ==
			// an expression), in the order its SaveTo binds them, and reads again when the visual is opened.
			var editor = new VisualTableFiltersEditor();
			var view = new EntityModelDataView();
			var statement = new VisualWhereExpressionBuilder.VisualWhereStatement();
			editor.SetParameters<TableAssignmentBinder, ExpressionParameterBinder>(view, new System.Collections.Generic.List<ParameterFilterAssignment>
			{
				new ParameterFilterAssignment { Name = "p2", FieldName = "Customer", Operator = "EQ", SourceType = VisualSourceType.Expression, Value = "\"ACME\"", Use = true },
			}, statement);
			editor.SetParameters<TableAssignmentBinder, DashboardFilterParameterBinder>(view, new System.Collections.Generic.List<ParameterFilterAssignment>
			{
				new ParameterFilterAssignment { Name = "p1", FieldName = "Amount", Operator = "GE", SourceType = VisualSourceType.DashboardFilter, Value = "minAmount", Use = true },
			}, statement);
			view.Where = statement.ToString();

			Assert.Equal("Customer == @p2 && Amount >= @p1", view.Where);
			var read = new VisualWhereExpressionBuilder.VisualWhereStatement(view.Where, view.WhereParameters, null)
				.Select(t => t.GetParameterFilter(view.WhereParameters.Single(p => p.Name == t.ParameterName)))
				.ToList();
			Assert.Equal(new[] { "Customer", "Amount" }, read.Select(a => a.FieldName));
			Assert.Equal(new[] { "EQ", "GE" }, read.Select(a => a.Operator));
			Assert.Equal(new[] { "Expression", "DashboardFilter" }, read.Select(a => a.SourceType.ToString()));
			Assert.Equal(new[] { "\"ACME\"", "minAmount" }, read.Select(a => a.Value));
		}
	}
}

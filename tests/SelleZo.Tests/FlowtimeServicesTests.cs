/*
 * Defines engine services that answer the template, category and aggregation views from fixed
 * rows, then checks how the web services and views turn them into responses. FlowtimeDomain builds
 * a temporary site with a web.config, a services configuration, column metadata and a command
 * document, and hosts FlowtimeProbe in an ASP.NET application domain over it. The processes tests
 * call the probe, which builds the service the way its activator and instance provider would and
 * returns JSON or workbook bytes across the domain boundary. The aggregation test runs its own
 * engine in the test domain. The case properties and adapter tests run whole page requests over
 * one control and read the rendered HTML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Description;
using SelleZo.Sequence.Flowtime.Services;
using System.Text;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Web.UI.Views;
using DocumentFormat.OpenXml.Packaging;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using SelleZo.Sequence.Flowtime.Services.Activators;
using SelleZo.Sequence.Flowtime.Services.Instances;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Views.Processes;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The engine's workflow templates and categories views as a test provides them, answered from
	/// rows of its own, with the global resources.
	/// </summary>
	public sealed class FlowtimeTestTemplates : WorkflowEngineService, IWorkflowTemplatesViewService, IWorkflowCategoriesViewService, IResourceManagerProvider
	{
		/// <summary>
		/// The category shared by the first and third templates and used as the root category's id.
		/// The processes tests filter on this id.
		/// </summary>
		internal static readonly Guid Finance = new Guid("11111111-1111-1111-1111-111111111111");

		/// <summary>
		/// Three rows in a fixed order, due two days ago, today and in three days. Only the first
		/// is past due, which the Overdue values in the JSON and the workbook depend on.
		/// </summary>
		static IEnumerable<Dictionary<string, object>> Templates()
		{
			yield return new Dictionary<string, object> { { "WorkflowName", "Expense claim" }, { "CategoryId", Finance }, { "DueDate", DateTime.Today.AddDays(-2) } };
			yield return new Dictionary<string, object> { { "WorkflowName", "Leave request" }, { "CategoryId", Guid.NewGuid() }, { "DueDate", DateTime.Today } };
			yield return new Dictionary<string, object> { { "WorkflowName", "Purchase order" }, { "CategoryId", Finance }, { "DueDate", DateTime.Today.AddDays(3) } };
		}

		public ViewSettings CreateViewSettings()
		{
			return new WorkflowTemplatesViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			var templates = (WorkflowTemplatesViewSettings)settings;
			// An empty CategoryId keeps every row; any other id keeps that category only. For
			// Finance, Expense claim and Purchase order remain, so TotalRows is 2.
			var rows = Templates().Where(r => templates.CategoryId == Guid.Empty || (Guid)r["CategoryId"] == templates.CategoryId).ToList();
			settings.TotalRows = rows.Count;
			// PageNum counts from 1. With PageSize 1, page 1 takes Expense claim and page 2 skips
			// one row and takes Purchase order. TotalRows is set before paging and CurrentRows
			// after it.
			rows = rows.Skip((settings.PageNum - 1) * settings.PageSize).Take(settings.PageSize).ToList();
			settings.CurrentRows = rows.Count;
			return new ObjectDataReader(rows.Select(r => new ObjectDataRecord(r)).ToList());
		}

		/// <summary>
		/// Finance sits at the root with Guid.Empty as its parent, and Travel sits beneath it.
		/// Travel gets a new id on every call.
		/// </summary>
		public IDataReader GetAllCategories()
		{
			var table = new DataTable();
			table.Columns.Add("CategoryId", typeof(Guid));
			table.Columns.Add("CategoryName", typeof(string));
			table.Columns.Add("ParentId", typeof(Guid));
			table.Rows.Add(Finance, "Finance", Guid.Empty);
			table.Rows.Add(Guid.NewGuid(), "Travel", Finance);
			return table.CreateDataReader();
		}

		public ICollection<Guid> GetWorkflowSpaceIds(Guid categoryId) { throw new NotSupportedException(); }

		sealed class Strings : ResourceManager
		{
			/// <summary>
			/// Both overloads end in the one that takes a culture, and that one ignores the
			/// culture.
			/// </summary>
			public override string GetString(string name) { return GetString(name, null); }

			public override string GetString(string name, CultureInfo culture)
			{
				switch (name)
				{
					case "ProcessName": return "Process";
					case "All": return "All processes";
					case "Start": return "Start";
					// Any other key gives null, so only these three names resolve through the Resx
					// captions and the $resources expressions in the site's metadata.
					default: return null;
				}
			}
		}

		/// <summary>
		/// Each call returns a new manager; it holds no state, so any instance answers the same.
		/// </summary>
		public ResourceManager GetGlobalResourceManager() { return new Strings(); }

		public ResourceManager GetResourceManager(string baseName, string virtualPath) { return new Strings(); }
	}

	/// <summary>
	/// The engine's aggregated view of the user's instances as a test provides it.
	/// </summary>
	public sealed class FlowtimeTestAggregation : WorkflowEngineService, IWorkflowInstancesAggregationViewService
	{
		public ViewSettings CreateViewSettings()
		{
			return new ViewSettings();
		}

		public ObjectDataReader GetView(ViewSettings settings)
		{
			// Both counts are always 2, the number of records returned, whatever the settings ask
			// for.
			settings.TotalRows = settings.CurrentRows = 2;
			// The second record carries a DBNull count and a date before 1900. These are the two
			// values the aggregation test expects to be sent blank.
			return new ObjectDataReader(new[]
			{
				new ObjectDataRecord(new Dictionary<string, object> { { "State", "Open" }, { "Count", 4 }, { "LastStarted", new DateTime(2026, 3, 1) } }),
				new ObjectDataRecord(new Dictionary<string, object> { { "State", "Closed" }, { "Count", DBNull.Value }, { "LastStarted", new DateTime(1899, 12, 30) } })
			});
		}
	}

	/// <summary>
	/// An ASP.NET application domain over a site whose web.config lists the test's view services,
	/// with the portal's shared resources: the services configuration naming the processes
	/// service, its column metadata and a command document with its context menu.
	/// </summary>
	public sealed class FlowtimeDomain : IDisposable
	{
		/// <summary>
		/// Root folder of the temporary site; Dispose deletes it with everything under it.
		/// </summary>
		readonly string site;

		public FlowtimeDomain()
		{
			site = TestSites.New("ft");

			// The site's web.config registers only the templates service, which also answers the
			// category view and the resource managers.
			TestEngines.WriteConfiguration(Path.Combine(site, "web.config"), TestEngines.ServicesSection, "<sequence.engine>"
				+ "<services><add type=\"" + typeof(FlowtimeTestTemplates).AssemblyQualifiedName + "\" /></services>"
				+ "</sequence.engine>");

			// Services.config maps the BusinessProcessesService section to the processes service
			// type and to the app-relative path of its column metadata, which resolves under this
			// site folder.
			var config = Directory.CreateDirectory(Path.Combine(site, "Shared Resources", "Components", "Flowtime", "Config")).FullName;
			File.WriteAllText(Path.Combine(config, "Services.config"), "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"ft\"><section name=\"BusinessProcessesService\" type=\"SelleZo.Sequence.Flowtime.Services.Configuration.ServiceConfigurationSection, SelleZo.Sequence.Flowtime.Services\" /></sectionGroup>"
				+ "</configSections><ft><BusinessProcessesService ServiceType=\"SelleZo.Sequence.Flowtime.Services.Processes.ProcessesService, SelleZo.Sequence.Flowtime.Services\""
				+ " ServiceMetadata=\"~/Shared Resources/Components/Flowtime/Config/ServiceMetadata/Processes.xml\" /></ft></configuration>");

			// Creating Commands also creates ServiceMetadata, and Parent returns ServiceMetadata,
			// where Processes.xml goes.
			var metadata = Directory.CreateDirectory(Path.Combine(config, "ServiceMetadata", "Commands")).Parent.FullName;
			// The columns are declared out of order, and the Order attributes put Name first and
			// Overdue second. The Name caption Resx(ProcessName) resolves through the resource
			// managers to Process, the workbook's first header.
			File.WriteAllText(Path.Combine(metadata, "Processes.xml"), "<?xml version=\"1.0\"?><View><Columns>"
				+ "<MenuColumn Order=\"3\" />"
				+ "<DataBoundColumn Name=\"Name\" DataField=\"WorkflowName\" DataType=\"System.String\" Caption=\"Resx(ProcessName)\" Order=\"1\" />"
				+ "<CalculatedColumn Name=\"Overdue\" DataType=\"System.Boolean\" Calculator=\"SelleZo.Sequence.Flowtime.Services.Views.Messages.OverDueColumn, SelleZo.Sequence.Flowtime.Services\" Order=\"2\" />"
				+ "</Columns></View>");
			// The command document names its context menu processMenu, the id the GetData request
			// asks for. Its text and tooltip are expressions filled from the resources and from
			// each item.
			File.WriteAllText(Path.Combine(metadata, "Commands", "Processes.Config"), "<?xml version=\"1.0\"?>"
				+ "<Commands xmlns=\"http://schemas.sellezo.com/sequence/2013/01/ui/commands\" name=\"ft.processes\">"
				+ "<ContextMenu Id=\"processMenu\"><ToolBarItem Text=\"{$resources.Start}\" Tooltip=\"{$item.Name.ToString()}\"><Command><InvokeCommand Id=\"start\" /></Command></ToolBarItem></ContextMenu>"
				+ "</Commands>");

			// The probe is created in a new ASP.NET application domain rooted at the site. Every
			// call on it therefore crosses a domain boundary, and its arguments and results must
			// cross with it.
			Probe = (FlowtimeProbe)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(FlowtimeProbe), "/", site);
		}

		public FlowtimeProbe Probe { get; private set; }

		public void Dispose()
		{
			// The probe's domain is closed before its site folder is deleted.
			TestSites.Close(Probe);
			Directory.Delete(site, true);
		}
	}

	/// <summary>
	/// Runs inside <see cref="FlowtimeDomain"/>: starts the engine as the web module does, and calls
	/// the processes service within a request of its own, the instance made for the host its
	/// activator creates, as that host's dispatcher makes it. (Mono's HostingEnvironment.MapPath
	/// answers only inside a request, so the call is not sent through a self-hosted listener.)
	/// </summary>
	public sealed class FlowtimeProbe : SiteProbe
	{
		/// <summary>
		/// The workbook the service's Excel export answers with, and its content type.
		/// </summary>
		public byte[] ExportToExcel(string body, out string contentType)
		{
			// The web module's engine is read first so the engine is running before the service is
			// built.
			var engine = WorkflowEngineHttpModule.Engine;
			// A request of its own for Processes.svc lets HostingEnvironment.MapPath resolve the
			// metadata paths. The finally block clears it so later code on this thread sees no
			// request.
			HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Processes.svc", "", new StringWriter()));
			try
			{
				var activator = new ProcessesServiceActivator();
				var host = activator.CreateServiceHost(new[] { new Uri("http://127.0.0.1/Processes.svc") });
				// The instance comes from the instance provider for the activator's service name,
				// asked with a context over the host the activator created.
				var service = (IProcessesService)new FlowtimeServiceInstanceProvider(activator.ServiceName).GetInstance(new InstanceContext(host));

				// The operation context of a call on the service's web contract.
				var channel = (IContextChannel)new ChannelFactory<IProcessesService>(new WebHttpBinding(), "http://127.0.0.1/Processes.svc").CreateChannel();
				// Inside this scope WebOperationContext.Current answers, so the service can set
				// the content type and the Content-Disposition header that are read back below.
				using (new OperationContextScope(new OperationContext(channel)))
				{
					var workbook = new MemoryStream();
					// The body goes in as a form-encoded stream, and the service's result stream
					// is copied whole while the scope is still open.
					service.ExportToExcel(new MemoryStream(Encoding.UTF8.GetBytes(body))).CopyTo(workbook);
					// The content type and the disposition are joined with a semicolon into the
					// one string the export test compares.
					contentType = System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.ContentType
						+ "; " + System.ServiceModel.Web.WebOperationContext.Current.OutgoingResponse.Headers["Content-Disposition"];
					return workbook.ToArray();
				}
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		public string GetData(string requestJson)
		{
			var engine = WorkflowEngineHttpModule.Engine;
			HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Processes.svc", "", new StringWriter()));
			try
			{
				var activator = new ProcessesServiceActivator();
				var host = activator.CreateServiceHost(new[] { new Uri("http://127.0.0.1/Processes.svc") });
				var service = (IProcessesService)new FlowtimeServiceInstanceProvider(activator.ServiceName).GetInstance(new InstanceContext(host));

				// The JSON is read into the request contract with the same data contract
				// serializer the web binding uses.
				var request = (ProcessesViewRequest)new DataContractJsonSerializer(typeof(ProcessesViewRequest)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(requestJson)));
				var response = service.GetData(request);

				// The serializer gets the known types the GetData operation declares, so the
				// response is written with the types the service contract allows.
				var knownTypes = ContractDescription.GetContract(typeof(IProcessesService)).Operations.Find("GetData").KnownTypes;
				var json = new MemoryStream();
				new DataContractJsonSerializer(typeof(ViewResponse), knownTypes).WriteObject(json, response);
				// The host type's name and a space come before the JSON, so one string carries
				// both to the test; for this activator it is WebServiceHost.
				return host.GetType().Name + " " + Encoding.UTF8.GetString(json.ToArray());
			}
			catch (Exception ex)
			{
				// Not every exception crosses the domain boundary; its text does.
				return "error: " + ex;
			}
			finally
			{
				HttpContext.Current = null;
			}
		}
	}

	public class FlowtimeServicesTests : IClassFixture<FlowtimeDomain>
	{
		readonly FlowtimeDomain domain;

		public FlowtimeServicesTests(FlowtimeDomain domain)
		{
			this.domain = domain;
		}

		[Fact]
		public void UserInstancesAggregationComesFromTheEnginesViewService()
		{
			var runtime = new WorkflowRuntime();
			// A separate engine in the test domain, run from a configuration that registers only
			// the aggregation service. UserInstancesService reaches it through the running engine.
			string path = TestEngines.WriteConfiguration(TestEngines.ServicesSection, "<sequence.engine>"
				+ "<services><add type=\"" + typeof(FlowtimeTestAggregation).AssemblyQualifiedName + "\" /></services>"
				+ "</sequence.engine>");
			runtime.Run(TestEngines.Setup(path));
			try
			{
				var response = new UserInstancesService().GetAggregatedData();

				Assert.Equal(2, response.TotalRows);
				// The first record's values arrive as given: the string state and the integer
				// count.
				Assert.Equal(new object[] { "Open", 4 }, new[] { response.Items.First()["State"], response.Items.First()["Count"] });

				// As the service sends it: a null value and a date before 1900 go out blank.
				var json = new MemoryStream();
				// Serialized with the response's own type, the contract the service sends it with.
				new DataContractJsonSerializer(response.GetType()).WriteObject(json, response);
				string text = Encoding.UTF8.GetString(json.ToArray());
				Assert.Contains("\"Count\":\"\"", text);
				Assert.Contains("\"LastStarted\":\"\"", text);
				Assert.Contains("\"TotalRows\":2", text);
			}
			finally
			{
				runtime.Shutdown();
				File.Delete(path);
			}
		}

		[Fact]
		public void ProcessesServiceAnswersAPageWithItsColumnsAndContextMenu()
		{
			// Finance, page 1, size 1: TotalRows counts both Finance templates and CurrentRows
			// counts the one on the page, Expense claim, which is past due. The menu's Start text
			// comes from the resources and its tooltip from the item's Name.
			string json = domain.Probe.GetData("{\"CategoryId\":\"11111111-1111-1111-1111-111111111111\",\"PageNum\":1,\"PageSize\":1,\"ContextMenuId\":\"processMenu\"}");

			Assert.StartsWith("WebServiceHost ", json);
			Assert.Contains("\"TotalRows\":2", json);
			Assert.Contains("\"CurrentRows\":1", json);
			Assert.Contains("\"Name\":\"Expense claim\"", json);
			Assert.Contains("\"Overdue\":true", json);
			Assert.Contains("\"Text\":\"Start\"", json);
			Assert.Contains("\"Tooltip\":\"Expense claim\"", json);
		}

		[Fact]
		public void ProcessesServiceExportsEveryRowOfTheListToAWorkbook()
		{
			string contentType;
			// Page 2 of size 1 is asked for, yet the workbook holds a header and both Finance
			// rows, so the export writes every matching row whatever the page.
			byte[] workbook = domain.Probe.ExportToExcel("fileName=Processes&request=" + Uri.EscapeDataString("{\"CategoryId\":\"11111111-1111-1111-1111-111111111111\",\"PageNum\":2,\"PageSize\":1}"), out contentType);

			Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet; attachment; filename=Processes.xlsx", contentType);
			using (var document = SpreadsheetDocument.Open(new MemoryStream(workbook), false))
			{
				// Each row's cell texts are joined with a bar, so the whole sheet compares as one
				// list of strings.
				var rows = document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>()
					.Select(r => string.Join("|", r.Elements<Cell>().Select(c => c.InnerText))).ToList();
				Assert.Equal(new[] { "Process|Overdue", "Expense claim|True", "Purchase order|False" }, rows);
			}
		}
	}

	public class CasePropertiesViewTests
	{
		/// <summary>
		/// A page that runs a whole request over one control, outside a server form.
		/// </summary>
		private sealed class ViewPage : Page
		{
			/// <summary>
			/// The single control the page hosts. It is added in OnInit so it goes through the
			/// whole lifecycle, postback data included.
			/// </summary>
			private readonly Control control;

			public ViewPage(Control control)
			{
				this.control = control;
				// A posted form here was not rendered by this page first, so it carries no event validation.
				EnableEventValidation = false;
			}

			/// <summary>
			/// Left empty so controls that require a server form render without one; this page
			/// never adds a form.
			/// </summary>
			public override void VerifyRenderingInServerForm(Control control)
			{
			}

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				Controls.Add(control);
			}
		}

		/// <summary>
		/// Builds the view with four properties of different types and its view model. The model is
		/// not stored here, and the tests see it only through what the view renders and posts.
		/// </summary>
		static EditCasePropertiesView NewView()
		{
			var view = new EditCasePropertiesView { ID = "props" };
			new EditCasePropertiesViewModel(view, new[]
			{
				new CaseProperty("Title", "Title & summary", typeof(string), "Lost luggage"),
				new CaseProperty("Amount", "Amount", typeof(int), 42),
				new CaseProperty("Urgent", "Urgent", typeof(bool), true),
				new CaseProperty("Blob", "Blob", typeof(byte[]), new byte[0])
			})
			{
				SubmitButtonText = "Save",
				CancelButtonText = "Cancel"
			};
			return view;
		}

		[Fact]
		public void SubmitSendsTheEnteredValuesToTheOpener()
		{
			var output = new StringWriter();
			// A form post naming the submit button. Urgent is absent, as an unchecked checkbox
			// would be, and the correlation id comes in the query string.
			var context = new HttpContext(new FormPost("RuntimeDialog.aspx", "clientCorrelationId=c7", "application/x-www-form-urlencoded",
				"__EVENTTARGET=&props%24Title=Found+luggage&props%24Amount=17&props%24SubmitButton=Save", output));
			try
			{
				// If the request is ended while running, the thread abort that follows is reset so
				// the test can go on and read the output.
				new ViewPage(NewView()).ProcessRequest(context);
			}
			catch (System.Threading.ThreadAbortException)
			{
				System.Threading.Thread.ResetAbort();
			}
			// Flushing writes the buffered response to the writer before its text is read.
			context.Response.Flush();
			string html = output.ToString();

			// The posted values come back typed: Amount as the number 17 and Urgent as false,
			// since no checkbox value was posted. Blob has no control and is left out, and
			// messageId carries the c7 correlation id.
			Assert.Contains("window.opener.postMessage(JSON.stringify({data: {\"Title\":\"Found luggage\",\"Amount\":17,\"Urgent\":false}, messageId: \"c7\"})", html);
			Assert.DoesNotContain("<form", html);
		}

		[Fact]
		public void ViewShowsAControlForEachPropertyFilledWithItsValue()
		{
			var output = new StringWriter();
			// A plain GET with no form values, so each control shows its property's initial value.
			var context = new HttpContext(new HttpRequest("RuntimeDialog.aspx", "http://localhost/RuntimeDialog.aspx", ""), new HttpResponse(output));
			new ViewPage(NewView()).ProcessRequest(context);
			string html = output.ToString();

			// The display name is HTML-encoded in its label, so the ampersand shows as &amp;.
			Assert.Contains(">Title &amp; summary</label>", html);
			Assert.Contains("value=\"Lost luggage\"", html);
			Assert.Contains("value=\"42\"", html);
			Assert.Contains("checked=\"checked\"", html);
			// The byte array property gets no control, so its name appears nowhere in the page.
			Assert.DoesNotContain("Blob", html);
			Assert.Contains("value=\"Save\"", html);
		}
	}

	public class RadControlAdaptersTests
	{
		/// <summary>
		/// A record's editors: a date input and a rating bound by a binding group to the record's
		/// fields, on a page of their own.
		/// </summary>
		sealed class RecordEditor : System.Web.UI.WebControls.Panel, IDataItemContainer
		{
			/// <summary>
			/// The invariant culture and a fixed format keep both the rendered value and the
			/// parsing of entered text the same on every machine.
			/// </summary>
			public readonly SelleZo.Rad.Web.UI.RadDateInput Due = new SelleZo.Rad.Web.UI.RadDateInput { ID = "Due", Culture = CultureInfo.InvariantCulture, DateFormat = "yyyy-MM-dd" };
			public readonly SelleZo.Rad.Web.UI.RadRating Stars = new SelleZo.Rad.Web.UI.RadRating { ID = "Stars" };
			/// <summary>
			/// The group binds each named control to a field of the container's DataItem, and
			/// ExtractValues reads the controls back converted to each binding's DataType.
			/// </summary>
			public readonly SelleZo.Sequence.Web.UI.BindingGroupControl Group = new SelleZo.Sequence.Web.UI.BindingGroupControl();

			public object DataItem { get; set; }
			public int DataItemIndex { get { return 0; } }
			public int DisplayIndex { get { return 0; } }

			/// <summary>
			/// The editors are added before the group, and the group's bindings find them by ID.
			/// </summary>
			protected override void CreateChildControls()
			{
				Controls.Add(Due);
				Controls.Add(Stars);
				Group.Bindings.Add(new SelleZo.Sequence.Web.UI.ControlBinding { ControlID = "Due", DataField = "Due", DataType = SelleZo.Sequence.Web.UI.BindingDataType.DateTime });
				Group.Bindings.Add(new SelleZo.Sequence.Web.UI.ControlBinding { ControlID = "Stars", DataField = "Stars", DataType = SelleZo.Sequence.Web.UI.BindingDataType.Int32 });
				Controls.Add(Group);
			}

			/// <summary>
			/// Binding just before rendering puts the record's values into the controls in time for
			/// the rendered HTML.
			/// </summary>
			protected override void OnPreRender(EventArgs e)
			{
				DataBind();
				base.OnPreRender(e);
			}
		}

		public sealed class Record
		{
			public DateTime Due { get; set; }
			public int Stars { get; set; }
		}

		sealed class EditorPage : Page
		{
			readonly Control editor;

			public EditorPage(Control editor) { this.editor = editor; }

			public override void VerifyRenderingInServerForm(Control control) { }

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				Controls.Add(editor);
			}
		}

		[Fact]
		public void DateInputAndRatingAreBoundThroughTheirAdapters()
		{
			// A record without a date leaves the date input's own date (the date input's adapter treats
			// the default date as none).
			var editor = new RecordEditor { ID = "rec", DataItem = new Record { Stars = 3 } };
			// The date is set before the request; because the record's Due is the default date,
			// the binding leaves this date in place.
			editor.Due.SelectedDate = new DateTime(2026, 5, 1);
			var output = new StringWriter();
			new EditorPage(editor).ProcessRequest(new HttpContext(new HttpRequest("Record.aspx", "http://localhost/Record.aspx", ""), new HttpResponse(output)));
			string html = output.ToString();

			Assert.Contains("value=\"2026-05-01\"", html);
			// The rating renders as a range input from 0 to 5 holding the record's 3 stars.
			Assert.Contains("type=\"range\" min=\"0\" max=\"5\"", html);
			Assert.Contains("value=\"3\"", html);

			// What the user enters goes back as the fields' types; the date loses its kind.
			editor.Due.Text = "2026-06-02";
			// Nine is above the rating's maximum, and the extracted value is 5, the top of its
			// range.
			editor.Stars.Text = "9";
			var values = new System.Collections.Specialized.OrderedDictionary();
			editor.Group.ExtractValues(values);

			Assert.Equal(new DateTime(2026, 6, 2), values["Due"]);
			Assert.Equal(DateTimeKind.Unspecified, ((DateTime)values["Due"]).Kind);
			Assert.Equal(5, values["Stars"]);
		}
	}
}

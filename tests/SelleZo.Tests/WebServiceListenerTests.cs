using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Services;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// A service description on 127.0.0.1 (GET "?wsdl") for a listener "Orders": Submit(order) answers a string,
	/// with the header ActivityMetadata (the workflow instance and the step) that a listener's callers send.
	/// </summary>
	sealed class OrdersDescription : IDisposable
	{
		readonly HttpListener listener = new HttpListener();

		public OrdersDescription()
		{
			var socket = new TcpListener(IPAddress.Loopback, 0);
			socket.Start();
			int port = ((IPEndPoint)socket.LocalEndpoint).Port;
			socket.Stop();

			Url = "http://127.0.0.1:" + port + "/Orders.asmx?wsdl";
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try { context = listener.GetContext(); }
					catch (Exception) { return; }
					byte[] bytes = Encoding.UTF8.GetBytes(Wsdl);
					context.Response.ContentType = "text/xml; charset=utf-8";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
		}

		public string Url { get; }

		public void Dispose()
		{
			listener.Close();
		}

		const string Wsdl = @"<?xml version=""1.0"" encoding=""utf-8""?>
<wsdl:definitions xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/"" xmlns:soap=""http://schemas.xmlsoap.org/wsdl/soap/"" xmlns:s=""http://www.w3.org/2001/XMLSchema"" xmlns:tns=""urn:orders"" targetNamespace=""urn:orders"">
  <wsdl:types>
    <s:schema elementFormDefault=""qualified"" targetNamespace=""urn:orders"">
      <s:element name=""Submit""><s:complexType><s:sequence><s:element minOccurs=""0"" maxOccurs=""1"" name=""order"" type=""s:string"" /></s:sequence></s:complexType></s:element>
      <s:element name=""SubmitResponse""><s:complexType><s:sequence><s:element minOccurs=""0"" maxOccurs=""1"" name=""SubmitResult"" type=""s:string"" /></s:sequence></s:complexType></s:element>
      <s:element name=""ActivityMetadata"" type=""tns:ActivityMetadataHeader"" />
      <s:complexType name=""ActivityMetadataHeader""><s:sequence>
        <s:element minOccurs=""1"" maxOccurs=""1"" name=""WorkflowInstanceId"" type=""s:long"" />
        <s:element minOccurs=""0"" maxOccurs=""1"" name=""ActivityName"" type=""s:string"" />
      </s:sequence><s:anyAttribute /></s:complexType>
    </s:schema>
  </wsdl:types>
  <wsdl:message name=""SubmitSoapIn""><wsdl:part name=""parameters"" element=""tns:Submit"" /></wsdl:message>
  <wsdl:message name=""SubmitSoapOut""><wsdl:part name=""parameters"" element=""tns:SubmitResponse"" /></wsdl:message>
  <wsdl:message name=""SubmitActivityMetadata""><wsdl:part name=""ActivityMetadata"" element=""tns:ActivityMetadata"" /></wsdl:message>
  <wsdl:portType name=""OrdersSoap""><wsdl:operation name=""Submit""><wsdl:input message=""tns:SubmitSoapIn"" /><wsdl:output message=""tns:SubmitSoapOut"" /></wsdl:operation></wsdl:portType>
  <wsdl:binding name=""OrdersSoap"" type=""tns:OrdersSoap"">
    <soap:binding transport=""http://schemas.xmlsoap.org/soap/http"" />
    <wsdl:operation name=""Submit""><soap:operation soapAction=""urn:orders/Submit"" style=""document"" />
      <wsdl:input><soap:body use=""literal"" /><soap:header message=""tns:SubmitActivityMetadata"" part=""ActivityMetadata"" use=""literal"" /></wsdl:input>
      <wsdl:output><soap:body use=""literal"" /></wsdl:output></wsdl:operation>
  </wsdl:binding>
  <wsdl:service name=""Orders""><wsdl:port name=""OrdersSoap"" binding=""tns:OrdersSoap""><soap:address location=""http://127.0.0.1/Orders.asmx"" /></wsdl:port></wsdl:service>
</wsdl:definitions>";
	}

	/// <summary>
	/// The web service listeners' system table, as the system database holds it, empty, in the memory store of the
	/// site's domain, before the site's engine starts (and reads its system tables).
	/// </summary>
	static class ListenersTable
	{
		internal static readonly Guid Id = new Guid("5b0c8f2e-4d7a-4c61-9e3b-a2f1d6c84e17");

		internal static void Add()
		{
			var table = new DataTable("tblWebServiceListeners");
			table.PrimaryKey = new[] { table.Columns.Add("fldGuid", typeof(Guid)) };
			table.Columns.Add("fldName", typeof(string));
			table.Columns.Add("fldUrl", typeof(string));
			table.Columns.Add("fldAccessFlags", typeof(byte));
			table.Columns.Add("fldDiscoveryData", typeof(byte[]));
			table.Columns.Add("fldProtocolName", typeof(string));
			table.Columns.Add("fldNamespace", typeof(string));
			table.Columns.Add("fldHashString", typeof(string));
			MemorySystemDataSourceProvider.Tables[Id] = table;
		}
	}

	/// <summary>
	/// The design studio's site hosted as <see cref="StudioSite"/> hosts it, over the listeners' table.
	/// </summary>
	public sealed class ListenerStudioSite : StudioTestSite<ListenerStudioProbe>
	{
		public ListenerStudioSite()
			: base("", "<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />")
		{
		}
	}

	/// <summary>Runs inside <see cref="ListenerStudioSite"/>'s domain: the studio's pages for a developer, in a session.</summary>
	public sealed class ListenerStudioProbe : SiteProbe
	{
		static readonly TestUser Developer = new TestUser { UserId = 7, UserName = "alice", DisplayName = "Alice Lee", IsAdministrator = true, IsDeveloper = true };
		readonly System.Web.SessionState.SessionStateItemCollection session = new System.Web.SessionState.SessionStateItemCollection();

		public ListenerStudioProbe()
		{
			ListenersTable.Add();
		}

		public string ProcessPage(string virtualPath, string query, string form)
		{
			return ProcessStudioPage(virtualPath, query, new AuthenticatedUser(Developer, Developer, null), true, form, session);
		}

		/// <summary>The stored listener of the name given: "url access".</summary>
		public string StoredListener(string name)
		{
			WebServiceListenerDefinition listener = WebServiceListenerDefinition.GetWebServiceListener(WorkflowEngineHttpModule.Engine, name);
			return listener.Url + " " + listener.AccessFlags;
		}

		/// <summary>Stores a listener that callers reach over the network, of the name given; returns its id.</summary>
		public Guid StoreListener(string name)
		{
			Guid id = Guid.NewGuid();
			MemorySystemDataSourceProvider.Tables[ListenersTable.Id].Rows.Add(id, name, "~/" + name + ".asmx", (byte)WebServiceListenerAccessFlags.RemoteServer, new byte[0], "Soap", "urn:" + name);
			return id;
		}

		/// <summary>Removes the stored listener of the id given.</summary>
		public void RemoveListener(Guid id)
		{
			DataTable table = MemorySystemDataSourceProvider.Tables[ListenersTable.Id];
			table.Rows.Remove(table.Rows.Find(id));
		}
	}

	/// <summary>
	/// The listener step's messages table (a table of the step's own in SQL Server) in memory in the site's domain:
	/// the values of the rows the step inserts (the request and the answer it keeps).
	/// </summary>
	[Serializable]
	sealed class ListenerMessages : DbPredefinedDataSourceDefinition
	{
		internal static readonly List<string> Rows = new List<string>();

		public ListenerMessages()
			: base(new[] { "fldActId" }, Guid.NewGuid(), false, false)
		{
			TableName = "ReceiveMessages";
		}

		public override IDataSourceExecutor GetExecutor()
		{
			return (IDataSourceExecutor)new Inserts().GetTransparentProxy();
		}

		sealed class Inserts : RealProxy
		{
			public Inserts() : base(typeof(IDbTableDataSourceExecutor)) { }

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				if (call.MethodName != "ExecuteInsert")
					return new ReturnMessage(new NotSupportedException(call.MethodName), call);
				Rows.Add(string.Join(" ", ((IDictionary<string, object>)call.Args[0]).Values));
				return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
			}
		}
	}

	/// <summary>
	/// The runtime portal's site hosted as <see cref="PortalSite"/> hosts it, over a definition store that knows the
	/// web service listener step, and the user alice/secret.
	/// </summary>
	public sealed class ListenerPortalSite : IDisposable
	{
		readonly string site;

		public ListenerPortalSite()
		{
			site = TestSites.Copy("Portal");
			TestSites.Configure(site, "", "<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\""
				+ TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(WaitActivity), typeof(WebServiceListenerActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemoryExecutionDataProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryMessagingDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryDataStreamPackageDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryHotOperationDataProvider).AssemblyQualifiedName + "\" />");
			// The probe adds the listeners' table before the engine starts.
			Probe = (ListenerPortalProbe)ApplicationHost.CreateApplicationHost(typeof(ListenerPortalProbe), "/", site + Path.DirectorySeparatorChar);
			// A first request starts the site's engine (the data stream runtime finds its themes' folder in a request only).
			TestSites.Body(Probe.Send(TestSites.Request("GET", "/_layouts/FormLogin.aspx")));
		}

		public ListenerPortalProbe Probe { get; private set; }

		/// <summary>A request as a caller sends it, with the session cookie given and the body given of the type given.</summary>
		public Exchange Send(string verb, string path, string cookie, string contentType, string body, params string[] headers)
		{
			var exchange = TestSites.Request(verb, path);
			if (cookie != null)
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Cookie", cookie));
			for (int i = 0; i < headers.Length; i += 2)
				exchange.RequestHeaders.Add(new KeyValuePair<string, string>(headers[i], headers[i + 1]));
			exchange.RequestBody = Encoding.UTF8.GetBytes(body);
			exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Content-Type", contentType));
			exchange.RequestHeaders.Add(new KeyValuePair<string, string>("Content-Length", exchange.RequestBody.Length.ToString()));
			return Probe.Send(exchange);
		}

		/// <summary>Signs alice in through the sign-in page; returns the session cookie it sets.</summary>
		public string Alice()
		{
			Exchange page = Probe.Send(TestSites.Request("GET", "/_layouts/FormLogin.aspx"));
			bool expired;
			return PortalSite.SessionCookie(Send("POST", "/_layouts/FormLogin.aspx", null, "application/x-www-form-urlencoded",
				PortalSite.PostBack(page, "UserName=alice", "Password=secret", "txtUserGMT=", "SignInButton=Sign+in")), out expired);
		}

		public void Dispose()
		{
			TestSites.Close(Probe);
			try { Directory.Delete(site, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// Runs inside <see cref="ListenerPortalSite"/>'s domain, over the engine the web module started, as alice.
	/// </summary>
	public sealed class ListenerPortalProbe : SiteProbe
	{
		public ListenerPortalProbe()
		{
			ListenersTable.Add();
		}

		static T AsAlice<T>(Func<IWorkflowEngine, T> action)
		{
			var engine = WorkflowEngineHttpModule.Engine;
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
			try
			{
				IUserInfo user = engine.GetServiceWithCheck<IObsService>().GetUserByUserId(7);
				using (SecurityManager.Impersonate(new AuthenticatedUser(user, user, null), true))
					return action(engine);
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		/// <summary>
		/// Stores the listener "Orders" read from the description given, at the URL given, for callers on this machine,
		/// as the studio's editor stores it.
		/// </summary>
		public void AddListener(string descriptionUrl, string url)
		{
			AsAlice(engine =>
			{
				WebServiceListenerDefinition listener = new WebServiceDiscoverySession(engine).DiscoverUrl(descriptionUrl).CreateWebServiceListener();
				listener.Name = "Orders";
				listener.Url = url;
				listener.AccessFlags = WebServiceListenerAccessFlags.LocalServer;
				engine.GetServiceWithCheck<IAdministrationService>().AddSystemDefinition(((ISystemDefinitionObjectConverter)listener).ToSystemDefinitionObject(), ListenersTable.Id);
				return 0;
			});
		}

		/// <summary>
		/// Saves and starts a process whose step "Receive" waits for the listener's Submit and answers "Received",
		/// then "Review" waits; returns the instance's id.
		/// </summary>
		public long StartOrderIntake()
		{
			return AsAlice(engine =>
			{
				var receive = new WebServiceListenerActivity { Name = "Receive" };
				typeof(DataBoundActivity).GetProperty("DataSource").SetValue(receive, new ListenerMessages());
				Workflow workflow = TestWorkflows.Flow("Order intake", receive, new WaitActivity { Name = "Review" });

				// The step as the listener step's wizard makes it, on the listener's stub type.
				IDynamicProxyFactory factory = engine.GetServiceWithCheck<IDynamicProxyRuntime>().CreateFactory(WebServiceListenerProxyFactoryProvider.ProviderName, "Orders");
				Type stub = factory.Reflector.GetProxyTypes().Single();
				MethodInfo submit = factory.Reflector.GetMethods(stub).Single();
				MethodDefinition method = receive.Method;
				method.FactoryName = "Orders";
				method.TypeName = factory.Reflector.GetTypeName(stub);
				method.Signature = submit.ToString();
				method.ParameterDirection = SelleZo.Sequence.Dynamic.ParameterDirection.InOut;
				var bindings = (TypeTypeBinding)Binding.CreateType(stub, factory.Reflector);
				bindings.IsNull = false;
				bindings.GetMethod(submit, method.ParameterDirection).Parameters.Single(p => p.ParameterInfo.Position < 0).TypeBinding.Value = "\"Received\"";
				method.Bindings = bindings.ToXml();

				engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
				// The caller (alice) may resubmit the process's steps.
				engine.GetServiceWithCheck<IAuthorizationService>().AddWorkflowPermission(
					new Permission(workflow.Id, 7, null, ActivityPermissionAccess.Resubmit, Guid.Empty, ProcessRole.None, false, CascadeType.None, false));
				return engine.GetServiceWithCheck<IWorkflowExecutionService>().StartWorkflow(workflow.Id).Id;
			});
		}

		/// <summary>The instance's steps with their states.</summary>
		public string State(long instanceId)
		{
			return AsAlice(engine =>
			{
				WorkflowInstance instance = engine.GetServiceWithCheck<IWorkflowExecutionService>().GetWorkflowInstance(instanceId);
				return string.Join(" ", instance.ActivityInstances.OrderBy(a => a.Id).Select(a => a.Activity.Name + ":" + a.Status));
			});
		}

		/// <summary>The messages the listener step kept.</summary>
		public string[] Messages()
		{
			return ListenerMessages.Rows.ToArray();
		}
	}

	public class WebServiceListenerTests : IClassFixture<ListenerStudioSite>, IClassFixture<ListenerPortalSite>
	{
		readonly ListenerStudioSite studio;
		readonly ListenerPortalSite portal;

		public WebServiceListenerTests(ListenerStudioSite studio, ListenerPortalSite portal)
		{
			this.studio = studio;
			this.portal = portal;
		}

		[Fact]
		public void TheStudiosAddPageSavesAListenerWithTheAccessAndUrlChosen()
		{
			using (var description = new OrdersDescription())
			{
				const string page = "~/Tables/AddWebServiceListener.aspx", query = "queryPath=sys:WebServices/WebServiceListeners";
				string added = studio.Probe.ProcessPage(page, query, null);
				studio.Probe.ProcessPage(page, query, TestSites.PostBack(added, Field(added, "NameTextBox", "Orders"), Field(added, "DiscoveryUrlTextBox", description.Url),
					Field(added, "UrlTextBox", "~/Services/Orders.asmx"), Field(added, "LocalServerCheckBox", "on"), Field(added, "btnAdd", "Add")));

				Assert.Equal("~/Services/Orders.asmx LocalServer", studio.Probe.StoredListener("Orders"));
			}
		}

		/// <summary>The page's field whose name ends with the control's id, with the value given, form-encoded.</summary>
		static string Field(string html, string id, string value)
		{
			string name = System.Text.RegularExpressions.Regex.Match(html, "name=\"([^\"]*\\$" + id + "|" + id + ")\"").Groups[1].Value;
			return Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value);
		}

		const string Soap = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:o=\"urn:orders\">"
			+ "<soap:Header><o:ActivityMetadata><o:WorkflowInstanceId>{0}</o:WorkflowInstanceId></o:ActivityMetadata></soap:Header>"
			+ "<soap:Body><o:Submit><o:order>A-17</o:order></o:Submit></soap:Body></soap:Envelope>";

		[Fact]
		public void APostToTheListenersUrlReachesTheWaitingStepWhichAnswersAndTheInstanceMovesOn()
		{
			using (var description = new OrdersDescription())
			{
				portal.Probe.AddListener(description.Url, "~/Orders.asmx");
				long instanceId = portal.Probe.StartOrderIntake();
				Assert.Contains("Receive:Pending", portal.Probe.State(instanceId));

				Exchange answer = portal.Send("POST", "/Orders.asmx", portal.Alice(), "text/xml; charset=utf-8", string.Format(Soap, instanceId), "SOAPAction", "\"urn:orders/Submit\"");

				Assert.True(answer.Status == 200, TestSites.Body(answer));
				Assert.Equal("Received", (string)XDocument.Parse(TestSites.Body(answer)).Descendants(XName.Get("SubmitResult", "urn:orders")).Single());
				Assert.Contains("Review:Pending", portal.Probe.State(instanceId));
				Assert.Contains("A-17", Assert.Single(portal.Probe.Messages()));
			}
		}

		[Fact]
		public void APostToAnAsmxUrlThatNoListenerHasGetsNoHandler()
		{
			Exchange answer = portal.Send("POST", "/Services/Nobody.asmx", portal.Alice(), "text/xml; charset=utf-8", string.Format(Soap, 1), "SOAPAction", "\"urn:orders/Submit\"");

			Assert.Equal(500, answer.Status);
			Assert.Contains("No handler for the current request.", TestSites.Body(answer));
		}

		[Fact]
		public void AListenerRemovedAfterTheConsumerAddPageListedItLeavesThePageOpenWhenChosen()
		{
			const string page = "~/Web/UI/InProcessServiceConsumers/Tables/AddInProcessServiceConsumer.aspx", query = "queryPath=sys:WebServices/WebServiceListeners";
			Guid id = studio.Probe.StoreListener("Shipping");
			string wizard = studio.Probe.ProcessPage(page, query, null);
			Assert.Contains("<option value=\"" + id + "\">Shipping</option>", wizard);
			studio.Probe.RemoveListener(id);

			string chosen = studio.Probe.ProcessPage(page, query, TestSites.PostBack(wizard, Field(wizard, "InProcessListenersDropDownList", id.ToString())));

			Assert.Contains("InProcessListenersDropDownList", chosen);
		}
	}
}

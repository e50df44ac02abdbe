/*
 * Drives the dynamic proxy runtime end to end. A loopback SOAP service answers both its
 * description and Greet calls. An engine is started with the proxy runtime listed in its services
 * section, and a workflow is attached to that engine through a non-public definition context so
 * its activity's method definition can resolve a factory. Each test fills the method definition
 * the way the designer does (factory, type name, signature, XML bindings), creates an instance,
 * and checks the call's arguments, return value or error. A separate test checks that a definition
 * scope opened by a child task never becomes the parent's current one.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.BuiltInCommands.Activities;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Services;
using Xunit;

namespace SelleZo.Tests
{
	public class WebServicesTests
	{
		/// <summary>
		/// A small SOAP 1.1 service on 127.0.0.1: "?wsdl" gives its description, a POST of Greet
		/// answers "Hello, " and the name the request carries.
		/// </summary>
		sealed class GreeterService : IDisposable
		{
			/// <summary>
			/// These namespaces must match the description's target namespace; otherwise the
			/// generated proxy would not find GreetResult in the reply.
			/// </summary>
			static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
			static readonly XNamespace Tns = "urn:greeter";
			/// <summary>
			/// The service owns this listener. Closing it in Dispose makes the blocking GetContext
			/// in Serve throw, which ends the serving thread.
			/// </summary>
			readonly HttpListener listener = new HttpListener();
			readonly Thread thread;

			public GreeterService()
			{
				// Binding port 0 makes the system pick a free port. The socket is then stopped so
				// the HttpListener can register that port.
				var socket = new TcpListener(IPAddress.Loopback, 0);
				socket.Start();
				int port = ((IPEndPoint)socket.LocalEndpoint).Port;
				socket.Stop();

				Url = "http://127.0.0.1:" + port + "/greeter.asmx";
				// The prefix is the site root, so both the "?wsdl" GET and the POST to
				// greeter.asmx reach this listener. An HttpListener prefix must end with "/".
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				// A background thread cannot keep the test process alive if a service is left
				// undisposed.
				thread = new Thread(Serve) { IsBackground = true };
				thread.Start();
			}

			public string Url { get; }

			public string ReceivedName { get; private set; }

			void Serve()
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					// GetContext blocks until a request arrives. Once Dispose closes the listener
					// it throws, and returning here ends the loop.
					try { context = listener.GetContext(); }
					catch (Exception) { return; }

					string body;
					// Every GET gets the description, whatever its query string.
					if (context.Request.HttpMethod == "GET")
					{
						// LOCATION becomes the real address, so the proxy built from the
						// description posts back to this port.
						body = Wsdl.Replace("LOCATION", Url);
					}
					else
					{
						var request = XDocument.Load(context.Request.InputStream);
						// ReceivedName is set before the reply is written, so the test can read it
						// as soon as the call returns. Single() requires exactly one name element
						// in the request.
						ReceivedName = (string)request.Descendants(Tns + "name").Single();
						// For the name "World" this builds Envelope/Body/GreetResponse/GreetResult
						// with the text "Hello, World".
						body = new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body",
							new XElement(Tns + "GreetResponse", new XElement(Tns + "GreetResult", "Hello, " + ReceivedName))))).ToString();
					}

					byte[] bytes = Encoding.UTF8.GetBytes(body);
					context.Response.ContentType = "text/xml; charset=utf-8";
					// The length comes from the encoded bytes, not the string, because UTF-8 can
					// take more than one byte per character.
					context.Response.ContentLength64 = bytes.Length;
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}

			public void Dispose()
			{
				listener.Close();
			}

			/// <summary>
			/// A document/literal description with one port type and one operation, Greet, taking
			/// an optional string name and returning an optional string GreetResult.
			/// </summary>
			const string Wsdl = @"<?xml version=""1.0"" encoding=""utf-8""?>
<wsdl:definitions xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/"" xmlns:soap=""http://schemas.xmlsoap.org/wsdl/soap/"" xmlns:s=""http://www.w3.org/2001/XMLSchema"" xmlns:tns=""urn:greeter"" targetNamespace=""urn:greeter"">
  <wsdl:types>
    <s:schema elementFormDefault=""qualified"" targetNamespace=""urn:greeter"">
      <s:element name=""Greet""><s:complexType><s:sequence><s:element minOccurs=""0"" maxOccurs=""1"" name=""name"" type=""s:string"" /></s:sequence></s:complexType></s:element>
      <s:element name=""GreetResponse""><s:complexType><s:sequence><s:element minOccurs=""0"" maxOccurs=""1"" name=""GreetResult"" type=""s:string"" /></s:sequence></s:complexType></s:element>
    </s:schema>
  </wsdl:types>
  <wsdl:message name=""GreetSoapIn""><wsdl:part name=""parameters"" element=""tns:Greet"" /></wsdl:message>
  <wsdl:message name=""GreetSoapOut""><wsdl:part name=""parameters"" element=""tns:GreetResponse"" /></wsdl:message>
  <wsdl:portType name=""GreeterSoap""><wsdl:operation name=""Greet""><wsdl:input message=""tns:GreetSoapIn"" /><wsdl:output message=""tns:GreetSoapOut"" /></wsdl:operation></wsdl:portType>
  <wsdl:binding name=""GreeterSoap"" type=""tns:GreeterSoap"">
    <soap:binding transport=""http://schemas.xmlsoap.org/soap/http"" />
    <wsdl:operation name=""Greet""><soap:operation soapAction=""urn:greeter/Greet"" style=""document"" /><wsdl:input><soap:body use=""literal"" /></wsdl:input><wsdl:output><soap:body use=""literal"" /></wsdl:output></wsdl:operation>
  </wsdl:binding>
  <wsdl:service name=""Greeter""><wsdl:port name=""GreeterSoap"" binding=""tns:GreeterSoap""><soap:address location=""LOCATION"" /></wsdl:port></wsdl:service>
</wsdl:definitions>";
		}

		/// <summary>
		/// Runs an engine whose "services" section lists the dynamic proxy runtime with the given
		/// providers (and further services), as a host's configuration does.
		/// </summary>
		static IWorkflowEngine RunWithDynamicProxyRuntime(WorkflowRuntime runtime, string providers, params string[] services)
		{
			// For providers "P=Type, Asm" and one extra service S, this yields a services section
			// holding the proxy runtime's add element with providers="P=Type, Asm", followed by an
			// add element whose type is S.
			return TestEngines.Run(runtime, TestEngines.ServicesSection, "<sequence.engine><services>"
				+ "<add type=\"SelleZo.Sequence.Dynamic.DynamicProxyRuntimeService, SelleZo.Sequence\" providers=\"" + providers + "\" />"
				+ string.Concat(services.Select(s => "<add type=\"" + s + "\" />"))
				+ "</services></sequence.engine>");
		}

		/// <summary>
		/// Puts the workflow in the engine's definition context, as the definition service does for
		/// the workflows it serves.
		/// </summary>
		static void AttachToEngine(Workflow workflow, IWorkflowEngine engine)
		{
			// Both the context's constructor and AttachContext are non-public, so they are reached
			// by reflection. The tests call this before reading an activity's Method, so the
			// definition sees this engine.
			var context = (WorkflowContext)Activator.CreateInstance(typeof(WorkflowDefinitionContext), BindingFlags.Instance | BindingFlags.NonPublic, null,
				new object[] { engine, null, null }, null);
			typeof(WorkflowElement).GetMethod("AttachContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(workflow, new object[] { context });
		}

		[Fact]
		public void ConsumerActivityCallsTheServiceWithItsBoundInputAndKeepsTheAnswer()
		{
			using (var service = new GreeterService())
			{
				// Only the provider named WebServiceConsumerProvider is registered, which is why
				// asking for any other provider name below throws.
				TestEngines.WithEngine(runtime => RunWithDynamicProxyRuntime(runtime, "WebServiceConsumerProvider=SelleZo.Sequence.Web.Services.WebServiceConsumerProxyFactoryProvider, SelleZo.Sequence.Web.Services"), engine =>
				{
					// The consumer as the designer's wizard makes it: discovered from the service's description.
					WebServiceConsumerDefinition consumer = new WebServiceDiscoverySession(engine).DiscoverUrl(service.Url + "?wsdl").CreateWebServiceConsumer();
					// This name is what the method's FactoryName refers to.
					consumer.Name = "Greeter";

					var workflow = new Workflow();
					var activity = new WebServiceConsumerActivity { Name = "Greet" };
					workflow.Activities.Add(activity);
					AttachToEngine(workflow, engine);

					// The scope makes the consumer the current definition while the factory,
					// reflector and bindings are resolved, so the name "Greeter" can be found.
					using (new WebReferenceDefinitionScope(consumer))
					{
						MethodDefinition method = activity.Method;
						method.FactoryName = "Greeter";
						method.ParameterDirection = ParameterDirection.In;
						IDynamicProxyReflector reflector = method.Factory.Reflector;
						// The description has one port type with one operation, so the proxy has
						// exactly one client type and one method.
						Type client = reflector.GetProxyTypes().Single();
						MethodInfo greet = reflector.GetMethods(client).Single();
						method.TypeName = reflector.GetTypeName(client);
						// The signature is stored as the MethodInfo's ToString text, which is how
						// the method is identified later.
						method.Signature = greet.ToString();

						var bindings = (TypeTypeBinding)Binding.CreateType(client, reflector);
						bindings.IsNull = false;
						// Binding values are expression text: "\"World\"" is a string literal, so
						// the service receives World without quotes.
						bindings.GetMethod(greet, method.ParameterDirection).Parameters.Single(p => p.Name == "name").TypeBinding.Value = "\"World\"";
						method.Bindings = bindings.ToXml();

						// The call the consumer activity makes when it executes.
						MethodInstance call = method.CreateInstance(new MethodInvocationOptions(false, new object[] { activity }));

						// A failed call records its error on the instance instead of throwing, so
						// the null error is checked first.
						Assert.Null(call.Error);
						Assert.Equal("World", service.ReceivedName);
						Assert.Equal("Hello, World", call.ReturnValue);

						// What the activity stores and its view gives to expressions (Greet.Method.ReturnValue).
						var view = new MethodView(method.CreateInstance(call.RequestXml, call.ResponseXml, new object[] { activity }));
						Assert.Equal("Hello, World", view.ReturnValue);

						// One factory (one compiled proxy assembly) per consumer definition.
						Assert.Same(method.Factory, method.Factory);
						Assert.Throws<InvalidOperationException>(() => engine.GetService<IDynamicProxyRuntime>().CreateFactory("NoSuchProvider", "Greeter"));
					}
				});
			}
		}
		[Fact]
		public void AScopeThatAChildCallOpensIsNotTheParentsCurrentDefinition()
		{
			// Current is a static non-public property, read by reflection.
			PropertyInfo current = typeof(WebReferenceDefinitionScope).GetProperty("Current", BindingFlags.Static | BindingFlags.NonPublic);
			// Uninitialized objects skip the constructors; only their identity is compared.
			var parent = (WebReferenceDefinition)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(WebServiceConsumerDefinition));
			var child = (WebReferenceDefinition)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(WebServiceConsumerDefinition));

			// Outside a web request, as in the runtime's own threads: the parent's scope is open while a child call,
			// which the parent's logical call context flows to, opens one of its own.
			using (new WebReferenceDefinitionScope(parent))
			using (var opened = new ManualResetEventSlim())
			using (var parentLooked = new ManualResetEventSlim())
			{
				// Task.Run flows the parent's execution context to the child, so the child's scope
				// starts out seeing the parent's.
				var childCall = System.Threading.Tasks.Task.Run(() =>
				{
					using (new WebReferenceDefinitionScope(child))
					{
						opened.Set();
						parentLooked.Wait();
					}
				});
				// The parent checks only once the child's scope is open. parentLooked keeps that
				// scope open until the check has been made.
				opened.Wait();
				try
				{
					Assert.Same(parent, current.GetValue(null));
				}
				finally
				{
					// This runs in finally so a failed assertion still releases the child and
					// waits for it; otherwise the child would block on parentLooked forever.
					parentLooked.Set();
					childCall.Wait();
				}
				// After the child's scope is disposed, the parent's definition is still current.
				Assert.Same(parent, current.GetValue(null));
			}
		}

			[Fact]
		public void BuiltInCommandActivityReachesItsCommandThroughTheRuntime()
		{
			// The runtime is created here rather than through WithEngine, so it is shut down in
			// the finally block below.
			var runtime = new WorkflowRuntime();
			// Two entries are needed: the provider the factory is built from, and the command
			// service the definition is looked up in.
			IWorkflowEngine engine = RunWithDynamicProxyRuntime(runtime,
				"BuiltInCommandConsumerProvider=SelleZo.Sequence.BuiltInCommands.BuiltInCommandProxyFactoryProvider, SelleZo.Sequence.BuiltInCommands",
				"SelleZo.Sequence.BuiltInCommands.BuiltInCommandService, SelleZo.Sequence.BuiltInCommands");
			try
			{
				var workflow = new Workflow();
				var activity = new BuiltInCommandActivity { Name = "Redirect" };
				workflow.Activities.Add(activity);
				AttachToEngine(workflow, engine);

				// The command as the designer's wizard picks it from the command service.
				BuiltInCommandDefinition command = engine.GetService<IBuiltInCommandService>().GetCommandDefinitionByFullName("SelleZo.Sequence.BuiltInCommands.Commands.RedirectProcessCommand.RedirectProcess");
				MethodDefinition method = activity.Method;
				// The type name and signature come straight from the command definition, the same
				// values the reflector uses below to find the service type and method.
				method.TypeName = command.ServiceName;
				method.Signature = command.Signature;
				IDynamicProxyReflector reflector = method.Factory.Reflector;
				Type service = reflector.GetType(command.ServiceName);
				var bindings = (TypeTypeBinding)Binding.CreateType(service, reflector);
				bindings.IsNull = false;
				// The command's only parameter is bound to the expression "-1".
				bindings.GetMethod(reflector.GetMethod(service, command.Signature), method.ParameterDirection).Parameters.Single().TypeBinding.Value = "-1";
				method.Bindings = bindings.ToXml();

				MethodInstance call = method.CreateInstance(new MethodInvocationOptions(false, new object[] { activity }));

				// The bound expression is evaluated before the call, giving the long -1 in the
				// argument array and "-1" in the request XML.
				Assert.Equal(-1L, call.InArray.Single());
				Assert.Contains("-1", call.RequestXml);
				// The command rejects -1 for workflowInstanceId. The exception is kept on the call
				// rather than thrown.
				var error = Assert.IsType<ArgumentOutOfRangeException>(call.Error);
				Assert.Equal("workflowInstanceId", error.ParamName);
			}
			finally
			{
				runtime.Shutdown();
			}
		}
	}
}

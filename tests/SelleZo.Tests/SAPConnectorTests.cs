/*
 * Tests the SAP connector mostly through reflection on its non-public types: New builds a
 * connector type by its name under the connector's namespace, Items reads a list held in a field,
 * and Add appends to that list. Built this way, definitions are checked for licensing, parsing of
 * the logon string, duplicate method names, the consumer data round trip, clone isolation, a real
 * RFC call through the dynamic proxy runtime, and the C# and Visual Basic code they generate.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.SAPConnector;
using SelleZo.Sequence.SAPConnector.Activities;
using Xunit;

namespace SelleZo.Tests
{
	public class SAPConnectorTests
	{
		/// <summary>
		/// The connector's assembly, from which New resolves type names.
		/// </summary>
		static readonly Assembly Connector = typeof(SAPRuntime).Assembly;

		[Fact]
		public void ConnectorRuntimeIsRefusedWithoutALicence()
		{
			// Assert.Throws matches the exact exception type, so the refusal must come as
			// SelleZo.Licensing.LicenseException.
			Assert.Throws<SelleZo.Licensing.LicenseException>(() => LicenseManager.Validate(typeof(SAPRuntime), new object()));
		}

		/// <summary>
		/// Hands the proxy a context logged on with the connection string, as the connector's
		/// instance provider does with a stored connection.
		/// </summary>
		sealed class LogonInstanceProvider : IDynamicProxyInstanceProvider
		{
			readonly string connectionString;

			public LogonInstanceProvider(string connectionString)
			{
				this.connectionString = connectionString;
			}

			public object CreateInstance(DynamicProxy proxy)
			{
				// The generated context type must have a constructor taking the logon string as
				// its only argument.
				return Activator.CreateInstance(proxy.ProxyType, connectionString);
			}

			/// <summary>
			/// The cast means every instance this provider hands out must implement IDisposable.
			/// </summary>
			public void ReleaseInstance(object instance)
			{
				((IDisposable)instance).Dispose();
			}
		}

		/// <summary>
		/// For example "Models.Definitions" resolves to
		/// SelleZo.Sequence.SAPConnector.Models.Definitions; a missing type throws, non-public
		/// constructors are allowed, and the constructor is picked by the arguments.
		/// </summary>
		static object New(string typeName, params object[] args)
		{
			return Activator.CreateInstance(Connector.GetType("SelleZo.Sequence.SAPConnector." + typeName, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
		}

		/// <summary>
		/// Reads a field, not a property, public or not, and casts it to IList; a wrong name fails
		/// with a null reference.
		/// </summary>
		static IList Items(object owner, string list)
		{
			return (IList)owner.GetType().GetField(list, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
		}

		static void Add(object owner, string list, object item)
		{
			Items(owner, list).Add(item);
		}

		[Fact]
		public void StoredConnectionKeepsAPasswordThatHoldsAnEqualsSign()
		{
			// The definition takes a name and a space-separated list of KEY=value pairs.
			object connection = New("SAPConnectionDefinition", "Stand-in", "USER=tester PASSWD=se=cret LANG=EN CLIENT=800 ASHOST=127.0.0.1 SYSNR=00");
			// The method name is used as it stands; the trailing space in the expected text shows
			// the password pair ends after the whole value, including the '=' inside it.
			string logon = (string)connection.GetType().GetMethod("ToERPContextConntectionString", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(connection, null);
			Assert.Contains("PASSWD=se=cret ", logon);
		}

		/// <summary>
		/// Adds one function per name, each with a fresh guid id and the name prefixed with BAPI_,
		/// so repeated names give duplicate functions.
		/// </summary>
		static object ModelWith(params string[] methodNames)
		{
			object model = New("Models.Definitions");
			foreach (string methodName in methodNames)
			{
				Add(model, "Functions", New("Models.FunctionDefinition", Guid.NewGuid().ToString(), "BAPI_" + methodName, methodName, "public", ""));
			}
			return model;
		}

		[Fact]
		public void ModelFindsAMethodNameOnlyWhenAnotherFunctionHasIt()
		{
			MethodInfo exists = Connector.GetType("SelleZo.Sequence.SAPConnector.Models.Definitions", true).GetMethod("ExistsObjectWithIdenticalName", BindingFlags.Instance | BindingFlags.NonPublic);
			// A single function with the name gives false, since only another function holding it
			// counts; two such functions give true.
			Assert.False((bool)exists.Invoke(ModelWith("GetOrders"), new object[] { "GetOrders" }));
			Assert.True((bool)exists.Invoke(ModelWith("GetOrders", "GetOrders"), new object[] { "GetOrders" }));
		}

		static object ModelOf(object consumer)
		{
			return consumer.GetType().GetProperty("Model", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(consumer);
		}

		[Fact]
		public void FunctionDescriptionComesBackAsSavedFromTheConsumerData()
		{
			object consumer = New("SAPConsumerDefinition");
			Add(ModelOf(consumer), "Functions", New("Models.FunctionDefinition", Guid.NewGuid().ToString(), "BAPI_READ", "Read", "public", "Read & write"));
			// A second definition is built from the first one's Data, with a new id and name; its
			// first function must carry the same description, ampersand included.
			object loaded = New("SAPConsumerDefinition", Guid.NewGuid(), "Reader", "Stand-in", consumer.GetType().GetProperty("Data").GetValue(consumer), null);
			object function = Items(ModelOf(loaded), "Functions")[0];
			Assert.Equal("Read & write", function.GetType().GetProperty("Description").GetValue(function));
		}

		[Fact]
		public void EditingACloneLeavesTheConsumerModelAlone()
		{
			object consumer = New("SAPConsumerDefinition");
			object original = ModelOf(consumer);
			// After Clone, adding a function to the clone's model must leave the original's list
			// empty.
			object clone = ((SAPConsumerDefinition)consumer).Clone();
			Add(ModelOf(clone), "Functions", New("Models.FunctionDefinition", Guid.NewGuid().ToString(), "BAPI_READ", "Read", "public", ""));
			Assert.Empty(Items(original, "Functions"));
		}

		[Fact]
		public void RfcConsumerCallsItsFunctionModuleThroughTheGeneratedContext()
		{
			// Registers the dynamic proxy runtime with the SAP consumer factory provider under the
			// name SAPConsumerFactoryProvider.
			string path = TestEngines.WriteConfiguration(TestEngines.ServicesSection, "<sequence.engine><services>"
				+ "<add type=\"SelleZo.Sequence.Dynamic.DynamicProxyRuntimeService, SelleZo.Sequence\" "
				+ "providers=\"SAPConsumerFactoryProvider=SelleZo.Sequence.SAPConnector.SAPConsumerProxyFactoryProvider, SelleZo.Sequence.SAPConnector\" />"
				+ "</services></sequence.engine>");

			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(TestEngines.Setup(path));
			try
			{
				// A consumer of SAP's connection test module: REQUTEXT goes to the system, ECHOTEXT comes back.
				object consumer = New("SAPConsumerDefinition");
				consumer.GetType().GetProperty("Name").SetValue(consumer, "Echo");
				consumer.GetType().GetProperty("ConnectionName").SetValue(consumer, "Stand-in");
				// Exports are sent and imports come back, so the generated method becomes String
				// Echo(String).
				object function = New("Models.FunctionDefinition", Guid.NewGuid().ToString(), "STFC_CONNECTION", "Echo", "public", "Connection test");
				Add(function, "Exports", New("Models.ExportDefinition", "REQUTEXT", "String", "true", "text", "", "", ""));
				Add(function, "Imports", New("Models.ImportDefinition", "ECHOTEXT", "String", "true", "false", "", "", ""));
				object model = consumer.GetType().GetProperty("Model", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(consumer);
				Add(model, "Functions", function);

				var activity = new RfcConsumerActivity { Name = "Echo" };
				MethodDefinition method = activity.Method;
				// The factory is created and the proxy called only while the context over this
				// consumer is open.
				using ((IDisposable)New("SAPConsumerDefinitionContext", consumer))
				{
					IDynamicProxyFactory factory = engine.GetService<IDynamicProxyRuntime>().CreateFactory(method.ProviderName, "Echo");
					// Single fails unless exactly one context type and one method are generated.
					Type context = factory.Reflector.GetProxyTypes().Single();
					MethodInfo echo = factory.Reflector.GetMethods(context).Single();
					Assert.Equal("System.String Echo(System.String)", echo.ToString());

					DynamicProxy proxy = factory.CreateProxy(factory.Reflector.GetTypeName(context));
					proxy.InstanceProvider = new LogonInstanceProvider("USER=tester PASSWD=secret LANG=EN CLIENT=800 ASHOST=127.0.0.1 SYSNR=00");
					object[] outputs;
					// The method is named by its signature text; the call logs on through the
					// provider and returns the echoed text.
					Assert.Equal("ping 42", proxy.Invoke(echo.ToString(), new object[] { "ping 42" }, out outputs));

					// Without USER in the logon string, the call must fail with a message about
					// the missing user name.
					proxy.InstanceProvider = new LogonInstanceProvider("PASSWD=secret LANG=EN CLIENT=800 ASHOST=127.0.0.1 SYSNR=00");
					Assert.Contains("no user name", Assert.ThrowsAny<Exception>(() => proxy.Invoke(echo.ToString(), new object[] { "ping" }, out outputs)).Message);
				}
			}
			finally
			{
				// Shutdown runs even when an assertion fails.
				runtime.Shutdown();
			}
		}

		[Fact]
		public void ReturnedTableOfAReusedClassIsReturnedAsTheDeclaredVariable()
		{
			object function = New("Models.FunctionDefinition", Guid.NewGuid().ToString(), "BAPI_READ", "Read", "public", "");
			Add(function, "Tables", New("Models.FTableDefinition", "LINES", "true", "false", "", "", "", ""));
			// The map gives the table's class and its structure class separated by '|'; the C#
			// generator then declares a variable named after the class in lower case, returns it,
			// and makes OrderTable the method's return type.
			var map = new System.Collections.Generic.Dictionary<string, string> { { "LINES", "OrderTable|OrderStructure" } };
			string code = (string)function.GetType().GetMethod("ToCSharp").Invoke(function, new object[] { true, null, map });
			Assert.Contains("OrderTable ordertable = new OrderTable();", code);
			Assert.Contains("public OrderTable Read()", code);
			Assert.Contains("return ordertable;", code);
		}

		[Fact]
		public void VisualBasicTableStartsEveryEnumerationFromItsFirstRow()
		{
			object function = New("Models.FunctionDefinition", Guid.NewGuid().ToString(), "BAPI_READ", "Read", "public", "");
			Add(function, "Tables", New("Models.FTableDefinition", "LINES", "true", "false", "", "", "", ""));
			var map = new System.Collections.Generic.Dictionary<string, string>();
			string code = (string)function.GetType().GetMethod("ToVisualBasic").Invoke(function, new object[] { false, null, map });
			// The expected text includes tabs and CRLF exactly: the rows are reset just before
			// they are returned, so every enumeration starts from the first row.
			Assert.Contains("\t\t\t\t\tEnd If\r\n\t\t\t\t\t_rows.Reset()\r\n\t\t\t\t\tReturn _rows\r\n", code);
		}

		[Fact]
		public void IDocMadeWithoutAConnectionIsSavedToAFileWithoutOpeningOne()
		{
			// An IDoc with an empty connection argument; its generated SaveXMLData opens the
			// connection only when one exists and its ping fails.
			object idoc = New("Models.IDocDefinition", Guid.NewGuid().ToString(), "ORDERS05", "", "OrderIdoc", "public", "");
			var map = new System.Collections.Generic.Dictionary<string, string>();
			string code = (string)idoc.GetType().GetMethod("ToCSharp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(idoc, new object[] { false, null, map });
			Assert.Contains("public OrderIdoc()", code);
			Assert.Contains("public override void SaveXMLData(string IdocFileName)" + Environment.NewLine + "\t\t\t{\r\n\t\t\t\tif(Connection != null && !Connection.Ping()) Connection.Open();", code);
		}
	}
}

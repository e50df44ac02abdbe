/*
 * Tests for the Azure Service Bus consumer activity, run against an engine whose consumer table is
 * served from memory. TableOf turns a consumer definition into a one-row DataTable, and
 * ConsumerTableProvider offers that table, held in its static Rows field, as the consumer system
 * table. TableLoader then answers the data manager's LoadDataTable call by copying those rows into
 * the table it is given. The first test binds a message's members as the designer's wizard would,
 * invokes the method and reads the delivered message from a listener on the same queue. The second
 * checks that a looked-up consumer refuses edits while its clone accepts them. Rows must be
 * assigned before the engine is asked for the consumer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using SelleZo.Sequence;
using SelleZo.Sequence.AzureServiceBus;
using SelleZo.Sequence.AzureServiceBus.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Jobs.AzureServiceBus;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SystemDatabase;
using Xunit;
using BusMessage = Microsoft.ServiceBus.Messaging.BrokeredMessage;

namespace SelleZo.Tests
{
	public class AzureServiceBusTests
	{
		/// <summary>
		/// The same connection string is written into the consumer's row and given to the listener,
		/// so the sender and the listener use the same namespace.
		/// </summary>
		const string ConnectionString = "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=RootManageSharedAccessKey;SharedAccessKey=c2VjcmV0";

		/// <summary>
		/// The system tables the engine's data manager reads: the consumer table with the rows the
		/// test puts in it (the database's table of consumer connections).
		/// </summary>
		public sealed class ConsumerTableProvider : IDbSystemDataSourceProvider
		{
			/// <summary>
			/// Static because the engine creates this provider from the type name in its
			/// configuration, so the test cannot hand it an instance; each test assigns it before
			/// running the engine.
			/// </summary>
			internal static DataTable Rows;

			/// <summary>
			/// The configuration passed by the engine is ignored.
			/// </summary>
			public void Initialize(NameValueCollection config)
			{
			}

			IEnumerable<DbPredefinedDataSourceDefinition> IDbSystemDataSourceProvider.GetSystemTablesDataSources()
			{
				return new[] { new ConsumerTable(Rows) };
			}

			IEnumerable<DbPredefinedDataSourceDefinition> IDbSystemDataSourceProvider.GetSystemTablesDataSources(Assembly assembly)
			{
				// Only the call with a null assembly gets the consumer table, and for any given
				// assembly the provider reports no tables.
				return assembly == null ? new[] { new ConsumerTable(Rows) } : new DbPredefinedDataSourceDefinition[0];
			}
		}

		sealed class ConsumerTable : DbPredefinedDataSourceDefinition
		{
			readonly DataTable rows;

			/// <summary>
			/// The base constructor receives the key column fldGuid, a fixed id and two flags, and
			/// the table name is the consumer table the data manager reads.
			/// </summary>
			public ConsumerTable(DataTable rows)
				: base(new[] { "fldGuid" }, new Guid("99D52A6E-009C-4D55-8771-B59C051B0BE9"), false, true)
			{
				TableName = "tblAzureServiceBusConsumers";
				this.rows = rows;
			}

			public override IDataSourceExecutor GetExecutor()
			{
				// Each call wraps the same rows in a new proxy that stands in for the executor
				// interface.
				return (IDataSourceExecutor)new TableLoader(rows).GetTransparentProxy();
			}
		}

		/// <summary>
		/// An executor that only loads the whole table, which is all the data manager asks of it.
		/// </summary>
		sealed class TableLoader : RealProxy
		{
			readonly DataTable rows;

			/// <summary>
			/// The proxy is typed as the table executor interface, and every call on it arrives at
			/// Invoke as a message.
			/// </summary>
			public TableLoader(DataTable rows) : base(typeof(IDbTableDataSourceExecutor))
			{
				this.rows = rows;
			}

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				// Any call other than the two-argument LoadDataTable returns a
				// NotSupportedException naming the method, which the caller receives as a thrown
				// exception.
				if (call.MethodName != "LoadDataTable" || call.ArgCount != 2)
					return new ReturnMessage(new NotSupportedException(call.MethodName), call);

				// The first argument is the table to fill. Columns are added by name and type and
				// then each row's values are copied in column order, while the second argument is
				// never read.
				var table = (DataTable)call.Args[0];
				foreach (DataColumn column in rows.Columns)
					table.Columns.Add(column.ColumnName, column.DataType);
				foreach (DataRow row in rows.Rows)
					table.Rows.Add(row.ItemArray);
				// The reply carries a null return value, no out arguments and the call's own
				// logical call context.
				return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
			}
		}

		/// <summary>
		/// The consumer's table row as the data layer stores it: each column from the property of
		/// the system definition object that binds to it.
		/// </summary>
		static DataTable TableOf(AzureServiceBusConsumerDefinition consumer)
		{
			// Each public property of the system definition object becomes one column named by its
			// DataBindingAttribute, and its value goes into the single row. Enum values are stored
			// as their names in string columns, so EntityTypes.Queue is stored as "Queue".
			var table = new DataTable();
			var row = new List<object>();
			object stored = consumer.ToSystemDefinitionObject();
			foreach (PropertyInfo property in stored.GetType().GetProperties())
			{
				// Every public property of the stored object is expected to carry a
				// DataBindingAttribute, because its column name is read without a check.
				var binding = property.GetCustomAttribute<DataBindingAttribute>();
				object value = property.GetValue(stored);
				table.Columns.Add(binding.ColumnName, value is Enum ? typeof(string) : property.PropertyType);
				row.Add(value is Enum ? value.ToString() : value);
			}
			table.Rows.Add(row.ToArray());
			return table;
		}

		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// The dynamic proxy runtime service maps the provider name
			// AzureServiceBusConsumerProvider to the consumer proxy factory provider type. The
			// persistence section lists the memory definitions and the consumer table provider
			// above.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Dynamic.DynamicProxyRuntimeService, SelleZo.Sequence\" "
				+ "providers=\"AzureServiceBusConsumerProvider=SelleZo.Sequence.AzureServiceBus.Dynamic.AzureServiceBusConsumerProxyFactoryProvider, SelleZo.Sequence.AzureServiceBus\" />"
				+ "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(ConsumerTableProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence>"
				+ "</sequence.engine>");
		}

		static void AttachToEngine(Workflow workflow, IWorkflowEngine engine)
		{
			// Creates a WorkflowDefinitionContext over the engine through its non-public
			// constructor, with two null arguments. It then calls the non-public AttachContext on
			// the workflow, which gives the unstored workflow a context bound to this engine.
			var context = (WorkflowContext)Activator.CreateInstance(typeof(WorkflowDefinitionContext), BindingFlags.Instance | BindingFlags.NonPublic, null,
				new object[] { engine, null, null }, null);
			typeof(WorkflowElement).GetMethod("AttachContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(workflow, new object[] { context });
		}

		[Fact]
		public void ConsumerActivitySendsItsBoundMessageToTheQueueTheListenerReads()
		{
			AzureServiceBusConsumerDefinition consumer = AzureServiceBusConsumerDefinition.CreateAzureServiceBusConsumer();
			consumer.Name = "Orders";
			consumer.ConnectionString = ConnectionString;
			consumer.EntityType = EntityTypes.Queue;
			// A new queue path on each run, made of 32 hex digits in the "N" format, keeps
			// messages left from earlier runs out of the listener.
			consumer.EntityPath = "orders-" + Guid.NewGuid().ToString("N");
			// The row is set before the engine runs, so the engine reads this consumer when it is
			// asked for it.
			ConsumerTableProvider.Rows = TableOf(consumer);

			var received = new BlockingCollection<BusMessage>();
			var listenerCommand = new AzureServiceBusListenerCommand { ConnectionString = ConnectionString, ClientType = ClientType.QueueClient, EntityPath = consumer.EntityPath };
			// The listener is created and subscribed before anything is sent, and each message it
			// receives is added to the blocking collection the test waits on.
			IServiceBusListener listener = new ServiceBusListenerFactory().Create(listenerCommand, null, CancellationToken.None);
			listener.OnMessage(received.Add);

			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = Run(runtime);
			try
			{
				var workflow = new Workflow();
				var activity = new AzureServiceBusConsumerActivity { Name = "Send" };
				workflow.Activities.Add(activity);
				AttachToEngine(workflow, engine);

				// What the designer's wizard sets: the connection, and the message's bound members.
				MethodDefinition method = activity.Method;
				// FactoryName is set to the consumer's Name, which is how the factory finds its
				// row; a name the table lacks is refused further down.
				method.FactoryName = "Orders";
				IDynamicProxyReflector reflector = method.Factory.Reflector;
				Type client = reflector.GetType(method.TypeName);
				// The bindings are built from the reflected client type, and IsNull is cleared so
				// the object counts as given.
				var bindings = (TypeTypeBinding)Binding.CreateType(client, reflector);
				bindings.IsNull = false;
				// The method found by its signature has a single parameter, and that parameter's
				// binding is the message.
				var message = (TypeTypeBinding)bindings.GetMethod(reflector.GetMethod(client, method.Signature), method.ParameterDirection).Parameters.Single().TypeBinding;
				message.IsNull = false;
				// Binding values are expression source text, so "\"order\" + \" 42\"" evaluates to
				// "order 42", the label checked after delivery.
				message.Members.Single(m => m.Name == "Label").TypeBinding.Value = "\"order\" + \" 42\"";
				message.Members.Single(m => m.Name == "MessageId").TypeBinding.Value = "\"o-42\"";
				var content = (TypeTypeBinding)message.Members.Single(m => m.Name == "Body").TypeBinding;
				// Body's declared type is bound to the derived StringContent, and the text is
				// carried by that type's own Body member through the StringBodyTypeBuilderBinding.
				content.DerivedType = typeof(SelleZo.Sequence.AzureServiceBus.Contracts.StringContent);
				content.IsNull = false;
				var text = (TypeTypeBinding)content.Members.Single(m => m.Name == "Body").TypeBinding;
				text.IsNull = false;
				((SelleZo.Sequence.AzureServiceBus.Dynamic.StringBodyTypeBuilderBinding)text.TypeBuilder).Body = "Order 42 shipped";
				// The bindings are serialized into method.Bindings, where the invocation reads
				// them.
				method.Bindings = bindings.ToXml();

				// The activity is passed as the single argument of the invocation options, and a
				// null Error means the call recorded no failure.
				MethodInstance call = method.CreateInstance(new MethodInvocationOptions(false, new object[] { activity }));
				Assert.Null(call.Error);

				BusMessage delivered;
				// Waits up to ten seconds for the listener to deliver the message before the
				// assertion fails.
				Assert.True(received.TryTake(out delivered, TimeSpan.FromSeconds(10)));
				Assert.Equal("order 42", delivered.Label);
				Assert.Equal("o-42", delivered.MessageId);
				// The body is read as a stream and compared as text, which matches the string
				// content bound above.
				using (var reader = new StreamReader(delivered.GetBody<Stream>()))
					Assert.Equal("Order 42 shipped", reader.ReadToEnd());

				// A connection the table doesn't hold is refused by name.
				Assert.Contains("Azure Service Bus client", Assert.Throws<InvalidOperationException>(() => engine.GetService<IDynamicProxyRuntime>().CreateFactory(method.ProviderName, "Invoices")).Message);
			}
			finally
			{
				// The listener is closed and the runtime shut down even when an assertion fails.
				listener.Close();
				runtime.Shutdown();
			}
		}

		[Fact]
		public void LookedUpConsumerIsReadOnlySoLaterLookupsKeepItsStoredQueue()
		{
			AzureServiceBusConsumerDefinition consumer = AzureServiceBusConsumerDefinition.CreateAzureServiceBusConsumer();
			consumer.Name = "Orders";
			consumer.ConnectionString = ConnectionString;
			consumer.EntityType = EntityTypes.Queue;
			// A fixed queue name is used because nothing is sent in this test.
			consumer.EntityPath = "orders";
			ConsumerTableProvider.Rows = TableOf(consumer);

			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = Run(runtime);
			try
			{
				AzureServiceBusConsumerDefinition found = AzureServiceBusConsumerDefinition.GetAzureServiceBusConsumer("Orders", engine);
				// The setter throws on a looked-up consumer, and the next lookup by the same name
				// still reports the stored "orders".
				Assert.Throws<InvalidOperationException>(() => found.EntityPath = "invoices");
				Assert.Equal("orders", AzureServiceBusConsumerDefinition.GetAzureServiceBusConsumer("Orders", engine).EntityPath);

				// Its clone is the copy to edit.
				AzureServiceBusConsumerDefinition copy = found.Clone();
				// Unlike the looked-up definition, the clone accepts the new path.
				copy.EntityPath = "invoices";
				Assert.Equal("invoices", copy.EntityPath);
			}
			finally
			{
				runtime.Shutdown();
			}
		}
	}
}

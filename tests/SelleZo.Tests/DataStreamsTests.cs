using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.DataStreams.Data;
using SelleZo.Sequence.DataStreams.Packaging;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.DataStreams.Serialization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// An ASP.NET application domain over a temporary site whose web.config lists the data stream
	/// runtime and design services, the persistence section with the probe's package store as data
	/// provider, and the dataStreams section naming 034's package provider; a derived domain
	/// lists further engine services and hosts its own probe.
	/// </summary>
	public abstract class DataStreamsSite<TProbe> : IDisposable where TProbe : MarshalByRefObject, IDomainProbe
	{
		readonly string site;

		protected DataStreamsSite(string folderPrefix, string furtherServices, string furtherProviders = "")
		{
			site = Path.Combine(Path.GetTempPath(), folderPrefix + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(site, "bin"));
			string bin = Path.GetDirectoryName(typeof(TProbe).Assembly.Location);
			foreach (string file in Directory.GetFiles(bin, "*.dll"))
				File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)));

			File.WriteAllText(Path.Combine(site, "web.config"), "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"sequence.engine\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineConfigurationSectionGroup, SelleZo.Sequence\">"
				+ "<section name=\"services\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineServiceConfigurationSection, SelleZo.Sequence\" />"
				+ "<section name=\"persistence\" type=\"SelleZo.Sequence.Configuration.WorkflowEnginePersistenceConfigurationSection, SelleZo.Sequence\" />"
				+ "<section name=\"dataStreams\" type=\"SelleZo.Sequence.DataStreams.Configuration.DataStreamConfigurationSection, SelleZo.Sequence.DataStreams\" />"
				+ "</sectionGroup></configSections><sequence.engine>"
				+ "<services>"
				+ "<add type=\"SelleZo.Sequence.DataStreams.Runtime.DataStreamRuntime, SelleZo.Sequence.DataStreams\" />"
				+ "<add type=\"SelleZo.Sequence.DataStreams.Runtime.DataStreamDesignService, SelleZo.Sequence.DataStreams\" />"
				+ furtherServices
				+ "</services>"
				+ "<persistence><database provider=\"System.Data.SqlClient\" connectionString=\"Data Source=127.0.0.1;Initial Catalog=Sequence\" commandTimeout=\"30\" />"
				+ "<providers><add type=\"" + typeof(SystemDatabase.MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryDataStreamPackageDataProvider).AssemblyQualifiedName + "\" />" + furtherProviders + "</providers></persistence>"
				+ "<dataStreams><packageProvider type=\"" + typeof(DataStreamPackageProvider).AssemblyQualifiedName + "\" /></dataStreams>"
				+ "</sequence.engine></configuration>");

			Probe = (TProbe)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(TProbe), "/", site);
		}

		public TProbe Probe { get; private set; }

		public void Dispose()
		{
			Probe.Unload();
			Directory.Delete(site, true);
		}
	}

	/// <summary>
	/// A probe that unloads the application domain it runs in.
	/// </summary>
	public interface IDomainProbe
	{
		void Unload();
	}

	/// <summary>
	/// The data streams site with the runtime and design services only.
	/// </summary>
	public sealed class DataStreamsDomain : DataStreamsSite<DataStreamsProbe>
	{
		public DataStreamsDomain() : base("sz-streams-", string.Empty) { }
	}

	/// <summary>
	/// Runs inside <see cref="DataStreamsDomain"/>. Packages live in memory for the life of the domain,
	/// standing in for the database that stores them.
	/// </summary>
	public sealed class DataStreamsProbe : MarshalByRefObject, IDomainProbe
	{
		const string OrdersModel =
			"<EntityModelFragment Version=\"1.0\" xmlns=\"http://pmnsoft.com/sequence/2010/11/data/modeling\">" +
			"<EntityContainer Namespace=\"ref:Self\">" +
			"<EntityDataSource Name=\"Orders\" TypeKind=\"Table\" />" +
			"<EntityType Name=\"OrderItem\" DataSource=\"Orders\">" +
			"<EntityProperty Name=\"Id\" DataSourceName=\"fldId\" TypeKind=\"Int32\" IsPrimaryKey=\"true\" />" +
			"<EntityProperty Name=\"Customer\" DataSourceName=\"fldCustomer\" TypeKind=\"String\" />" +
			"<EntityProperty Name=\"Amount\" DataSourceName=\"fldAmount\" TypeKind=\"Decimal\" />" +
			"</EntityType>" +
			"<EntityQuery Name=\"Orders\" ElementType=\"OrderItem\" DataSource=\"Orders\" TypeKind=\"Table\" />" +
			"</EntityContainer>" +
			"</EntityModelFragment>";

		/// <summary>
		/// The test's table of orders, read through its executor.
		/// </summary>
		[Serializable]
		public sealed class OrdersTable : DataSourceDefinition
		{
			public override IDataSourceExecutor GetExecutor()
			{
				return (IDataSourceExecutor)new TableExecutor().GetTransparentProxy();
			}
		}

		/// <summary>
		/// The table's executor: answers a read with the rows of the table that pass the filter it is
		/// sent, in the order it is sent, as the database would.
		/// </summary>
		sealed class TableExecutor : RealProxy
		{
			public TableExecutor() : base(typeof(IDbTableDataSourceExecutor)) { }

			static DataTable Orders()
			{
				var rows = new DataTable();
				rows.Columns.Add("fldId", typeof(int));
				rows.Columns.Add("fldCustomer", typeof(string));
				rows.Columns.Add("fldAmount", typeof(decimal));
				rows.Rows.Add(7, "ACME", 250m);
				rows.Rows.Add(8, "Bolt", 40m);
				rows.Rows.Add(9, "Crane", 120m);
				return rows;
			}

			static bool Passes(DataRow row, DbDataSourceExecutionFilterItem item)
			{
				int order = Comparer<object>.Default.Compare(row[item.ColumnName], Convert.ChangeType(item.ColumnValue, row.Table.Columns[item.ColumnName].DataType, CultureInfo.InvariantCulture));
				switch (item.ComparisonOperator)
				{
					case DbComparisonOperator.Equals: return order == 0;
					case DbComparisonOperator.NotEqual: return order != 0;
					case DbComparisonOperator.Greater: return order > 0;
					case DbComparisonOperator.GreaterOrEqual: return order >= 0;
					case DbComparisonOperator.Less: return order < 0;
					case DbComparisonOperator.LessOrEqual: return order <= 0;
					default: throw new NotSupportedException(item.ComparisonOperator.ToString());
				}
			}

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				var method = (System.Reflection.MethodInfo)call.MethodBase;
				var parameters = method.GetParameters();
				var args = call.Args;

				DataTable table = Orders();
				var filter = args.OfType<DbDataSourceExecutionFilter>().FirstOrDefault();
				var kept = table.Rows.Cast<DataRow>().Where(r => filter == null || filter.All(item => Passes(r, item))).ToList();
				var result = table.Clone();
				foreach (var row in kept)
					result.ImportRow(row);
				string orderBy = parameters.Where(p => p.Name == "orderBy").Select(p => (string)args[p.Position]).FirstOrDefault();
				if (!string.IsNullOrEmpty(orderBy))
					result = new System.Data.DataView(result, null, orderBy, DataViewRowState.CurrentRows).ToTable();

				if (parameters.Length > 0 && parameters.Last().IsOut)
					args[args.Length - 1] = result.Rows.Count;
				object value = method.ReturnType == typeof(int) ? (object)result.Rows.Count : method.ReturnType == typeof(void) ? null : result;
				return new ReturnMessage(value, args, args.Length, call.LogicalCallContext, call);
			}
		}

		/// <summary>
		/// Each call acts within a request of its own, as the web application serves data streams.
		/// </summary>
		static void NewRequest()
		{
			System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
		}

		static IDisposable SignIn()
		{
			var user = new TestUser { UserId = 7, UserName = "alice", DisplayName = "alice" };
			return SecurityManager.CreateContext(new AuthenticatedUser(user, user, null));
		}

		/// <summary>
		/// Defines a data stream over the test's table (a data view of the orders whose amount is at
		/// least the request's "min", largest first) and saves it through the design service.
		/// Returns the ids of the data stream and of its data view. <paramref name="more"/> adds further elements
		/// to the stream before it is saved.
		/// </summary>
		public Guid[] DefineOrdersStream(Action<DataStream> more = null)
		{
			NewRequest();
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(typeof(WorkflowEngine));
			try
			{
				using (SignIn())
				{
					var model = new DataStreamEntityDataModel();
					model.DataSources.Add(new OrdersTable { Name = "Orders" });
					model.EntityModelFragment = OrdersModel;
					var dataSource = new EntityModelDataSource { Name = "Sales", DataModel = model };

					var view = new EntityModelDataView
					{
						Name = "LargeOrders",
						QueryName = "Orders",
						Where = "Amount >= @min",
						OrderBy = "Amount desc",
						DataSourceReference = new DataSourceReference(dataSource.Id),
					};
					view.WhereParameters.Add(new RequestParameter { Name = "min", DataType = ParameterDataType.Decimal, IsRequired = true });

					var dataStream = new DataStream { Name = "Sales", Container = "Default" };
					dataStream.DataSources.Add(dataSource);
					dataStream.DataViews.Add(view);
					if (more != null)
						more(dataStream);

					engine.GetServiceWithCheck<IDataStreamDesignService>().AddDataStream(dataStream);
					return new[] { dataStream.Id, view.Id };
				}
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		/// <summary>
		/// Starts an engine, whose data stream runtime loads the saved packages, and sends the data
		/// stream a data request for the view; returns the response as the JSON a client receives.
		/// </summary>
		public string RequestData(Guid dataStreamId, Guid dataViewId, string min, bool signedIn = true)
		{
			NewRequest();
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(typeof(WorkflowEngine));
			try
			{
				using (signedIn ? SignIn() : null)
				{
					var streams = engine.GetServiceWithCheck<IDataStreamRuntime>().Configuration.Services.GetService<IDataStreamDescriptionProvider>();
					DataStreamDescriptor descriptor = streams.GetDataStream("Default/Sales");
					Assert.Equal(dataStreamId, descriptor.DataStream.Id);

					var request = new DataRequest();
					var viewRequest = new DataViewRequest { Id = dataViewId, Name = "LargeOrders" };
					if (min != null)
						viewRequest.Parameters["min"] = min;
					request.DataViews.Add(viewRequest);

					IResponse response = descriptor.RequestHandler.ProcessRequestAsync(request, CancellationToken.None).Result;
					return JsonConvert.SerializeObject(response, new JsonObjectConverter());
				}
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		/// <summary>
		/// Starts an engine and looks a package up by qualified name through the dataStreams section's
		/// package provider; returns the package's id and the names of its data source parts, or null.
		/// </summary>
		public string[] FindPackage(string qualifiedName)
		{
			NewRequest();
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(typeof(WorkflowEngine));
			try
			{
				var packages = engine.GetServiceWithCheck<IDataStreamRuntime>().Configuration.Services.GetService<IDataStreamPackageProvider>();
				DataStreamPackage package = packages.GetDataStreamPackage(qualifiedName);
				return package == null ? null : new[] { package.Id.ToString() }.Concat(package.DataSources.Select(p => p.Name)).ToArray();
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		/// <summary>
		/// Starts an engine, looks the saved stream up by "Default/Sales" and then again by the
		/// qualified name its descriptor gives; returns the id found the second time, or null.
		/// </summary>
		public Guid? FindStreamByItsQualifiedName()
		{
			NewRequest();
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(typeof(WorkflowEngine));
			try
			{
				var streams = engine.GetServiceWithCheck<IDataStreamRuntime>().Configuration.Services.GetService<IDataStreamDescriptionProvider>();
				DataStreamDescriptor again = streams.GetDataStream(streams.GetDataStream("Default/Sales").QualifiedName);
				return again == null ? (Guid?)null : again.DataStream.Id;
			}
			finally
			{
				runtime.Shutdown();
			}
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

	public class DataStreamsTests : IClassFixture<DataStreamsDomain>
	{
		readonly DataStreamsProbe probe;
		static Guid[] ids;

		public DataStreamsTests(DataStreamsDomain domain)
		{
			probe = domain.Probe;
			if (ids == null)
				ids = probe.DefineOrdersStream();
		}

		[Fact]
		public void SavedDataStreamRunsItsViewOverTheTable()
		{
			JObject response = JObject.Parse(probe.RequestData(ids[0], ids[1], "100"));

			Assert.Equal(200, (int)response["status"]);
			var view = (JObject)response["dataViews"].Single();
			Assert.Equal(200, (int)view["status"]);
			var rows = (JArray)view["data"];
			Assert.Equal(new[] { 7, 9 }, rows.Select(r => (int)r["Id"]));
			Assert.Equal(new[] { "ACME", "Crane" }, rows.Select(r => (string)r["Customer"]));
			Assert.Equal(new[] { 250m, 120m }, rows.Select(r => (decimal)r["Amount"]));
		}

		[Fact]
		public void MissingRequiredParameterFailsOnlyItsView()
		{
			JObject response = JObject.Parse(probe.RequestData(ids[0], ids[1], null));

			Assert.Equal(200, (int)response["status"]);
			var view = (JObject)response["dataViews"].Single();
			Assert.Equal(500, (int)view["status"]);
			// An error response names the view by its id.
			Assert.Equal(ids[1].ToString(), (string)view["name"]);
			Assert.Equal(JTokenType.Null, view["data"].Type);
		}

		[Fact]
		public void PackageIsFoundByContainerAndName()
		{
			Assert.Equal(new[] { ids[0].ToString(), "Sales" }, probe.FindPackage("Default/Sales"));
			Assert.Null(probe.FindPackage("Sales"));
		}

		[Fact]
		public void AnonymousRequestIsRefusedBeforeAnyView()
		{
			JObject response = JObject.Parse(probe.RequestData(ids[0], ids[1], "100", false));

			Assert.Equal(403, (int)response["status"]);
			Assert.Equal("Request requires authenticated user.", (string)response["statusDescription"]);
			Assert.Null(response["dataViews"]);
		}

		[Fact]
		public void StreamIsFoundAgainByItsQualifiedName()
		{
			Assert.Equal(ids[0], probe.FindStreamByItsQualifiedName());
		}
	}
}

/*
 * Runs LINQ queries and key lookups over an entity data model whose single table data source hands
 * the core a recording proxy in place of a database executor. The tests check both the calls that
 * reach it and the rows that come back. NewContext builds the model from Fragment, attaches
 * RecordedTable and creates a data context. RecordingExecutor answers every call with its one row,
 * so tests inspect Calls to see the filter, paging and sort arguments. Further tests cover
 * query-reference validation, persistence managers, and an EntityDataSource carrying original
 * values across requests in view state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Linq;
using Xunit;

namespace SelleZo.Tests
{
	public class DataModelTests
	{
		/// <summary>
		/// Entity model with one type, OrderItem, keyed on Id (fldId). It is exposed by a table
		/// query, Orders, and by a stored-procedure query, Totals, which takes one Int32 In
		/// parameter, Year.
		/// </summary>
		const string Fragment =
			"<EntityModelFragment Version=\"1.0\" xmlns=\"http://pmnsoft.com/sequence/2010/11/data/modeling\">" +
			"<EntityContainer Namespace=\"ref:Self\">" +
			"<EntityDataSource Name=\"Orders\" TypeKind=\"Table\" />" +
			"<EntityDataSource Name=\"Totals\" TypeKind=\"StoredProcedure\" />" +
			"<EntityType Name=\"OrderItem\" DataSource=\"Orders\">" +
			"<EntityProperty Name=\"Id\" DataSourceName=\"fldId\" TypeKind=\"Int32\" IsPrimaryKey=\"true\" />" +
			"<EntityProperty Name=\"Customer\" DataSourceName=\"fldCustomer\" TypeKind=\"String\" />" +
			"<EntityProperty Name=\"Amount\" DataSourceName=\"fldAmount\" TypeKind=\"Decimal\" />" +
			"</EntityType>" +
			"<EntityQuery Name=\"Orders\" ElementType=\"OrderItem\" DataSource=\"Orders\" TypeKind=\"Table\" />" +
			"<EntityQuery Name=\"Totals\" ElementType=\"OrderItem\" DataSource=\"Totals\" TypeKind=\"StoredProcedure\" IsParameterizable=\"true\">" +
			"<EntityParameter Name=\"Year\" TypeKind=\"Int32\" Mask=\"In\" />" +
			"</EntityQuery>" +
			"</EntityContainer>" +
			"</EntityModelFragment>";

		/// <summary>
		/// Table executor that records each call and answers every select with the same rows; it takes
		/// any executor interface the core casts it to.
		/// </summary>
		internal sealed class RecordingExecutor : RealProxy, IRemotingTypeInfo
		{
			/// <summary>
			/// Every intercepted call in order; tests read filter and paging values from its Args.
			/// </summary>
			public readonly List<IMethodCallMessage> Calls = new List<IMethodCallMessage>();
			/// <summary>
			/// The one row (7, ACME, 250) returned for each select, using the data source column
			/// names rather than property names.
			/// </summary>
			public readonly DataTable Rows = new DataTable();

			/// <summary>
			/// The proxy is created for IDbTableDataSourceExecutor, but CanCastTo lets it pass as
			/// other interfaces too.
			/// </summary>
			public RecordingExecutor() : base(typeof(IDbTableDataSourceExecutor))
			{
				Rows.Columns.Add("fldId", typeof(int));
				Rows.Columns.Add("fldCustomer", typeof(string));
				Rows.Columns.Add("fldAmount", typeof(decimal));
				Rows.Rows.Add(7, "ACME", 250m);
			}

			public string TypeName { get; set; }

			/// <summary>
			/// Accepts a cast to any interface and refuses classes, so the transparent proxy passes
			/// as whichever executor interface the core asks for.
			/// </summary>
			public bool CanCastTo(Type fromType, object o)
			{
				return fromType.IsInterface;
			}

			/// <summary>
			/// Records the call, then answers by return type: int gives 1, void gives null, and
			/// anything else gets the Rows table. For an Execute whose last parameter is out, that
			/// parameter is set to 42.
			/// </summary>
			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				Calls.Add(call);
				var args = call.Args;
				var method = (System.Reflection.MethodInfo)call.MethodBase;
				if (call.MethodName == "Execute" && method.GetParameters().Last().IsOut)
					args[args.Length - 1] = 42;
				object result = method.ReturnType == typeof(int) ? (object)1 : method.ReturnType == typeof(void) ? null : Rows;
				// Handing back the whole argument array lets the runtime copy the updated out
				// value to the caller.
				return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
			}
		}

		internal sealed class RecordedTable : LinqDataSourceDefinition
		{
			public readonly RecordingExecutor Executor = new RecordingExecutor();

			/// <summary>
			/// Each call hands out the transparent proxy of the same recorder, so all calls land in
			/// one Calls list.
			/// </summary>
			public override IDataSourceExecutor GetExecutor()
			{
				return (IDataSourceExecutor)Executor.GetTransparentProxy();
			}
		}

		/// <summary>
		/// Builds a model with the recorded table named Orders and the given fragment; executor is
		/// returned so the test can inspect what the context sent.
		/// </summary>
		static DataContext NewContext(out RecordingExecutor executor, string fragment = Fragment)
		{
			var table = new RecordedTable { Name = "Orders", TableName = "tblOrders" };
			var model = new EntityDataModel();
			model.DataSources.Add(table);
			model.EntityModelFragment = fragment;
			executor = table.Executor;
			var context = DataContextManager.CreateDataContext(model, null);
			context.CommandTimeout = 30; // no engine configuration here to read the default from
			return context;
		}

		[Fact]
		public void ModelQueryIsSentAsTableFilterOrderAndPage()
		{
			RecordingExecutor executor;
			var context = NewContext(out executor);
			decimal minimum = 100m;

			var rows = context.GetDataQuery("Orders")
				.Where(r => r.Field<decimal>("Amount") > minimum && r.Field<string>("Customer").StartsWith("AC"))
				.OrderByDescending(r => r.Field<int>("Id"))
				.Take(5)
				.ToList();

			// The whole query is one call. Args[0] is the filter, and the next three are 5 from
			// Take, 1, and the sort, with Id mapped to fldId DESC.
			var call = executor.Calls.Single();
			var filter = (DbDataSourceExecutionFilter)call.Args[0];
			Assert.Equal(new object[] { 5, 1, "fldId DESC" }, call.Args.Skip(1).Take(3).ToArray());
			Assert.Equal("fldAmount", filter[0].ColumnName);
			Assert.Equal(DbComparisonOperator.Greater, filter[0].ComparisonOperator);
			// The captured local minimum is sent as its value 100, and StartsWith("AC") becomes a
			// Like condition on "AC%".
			Assert.Equal(100m, filter[0].ColumnValue);
			Assert.Equal("AC%", filter[1].ColumnValue);
			Assert.Equal(DbComparisonOperator.Like, filter[1].ComparisonOperator);
			// Rows read back by property name although the table uses fld column names.
			Assert.Equal("ACME", rows.Single().Field<string>("Customer"));
			Assert.Equal(7, rows.Single().Field<int>("Id"));
		}

		[Fact]
		public void UntranslatablePartRunsInMemoryOverTheSentQuery()
		{
			RecordingExecutor executor;
			var context = NewContext(out executor);

			var names = context.GetDataQuery("Orders")
				.Where(r => r.Field<int>("Id") == 7)
				.Select(r => r.Field<string>("Customer").ToLower())
				.ToList();

			// ToLower isn't sent. The Where still goes out as one Equals condition, and the Select
			// runs in memory over the returned row, giving "acme".
			Assert.Equal(new[] { "acme" }, names);
			var filter = (DbDataSourceExecutionFilter)executor.Calls.Single().Args[0];
			Assert.Equal(DbComparisonOperator.Equals, filter.Single().ComparisonOperator);
		}

		[Fact]
		public void LookupByKeyNeedsOneValuePerKeyMember()
		{
			RecordingExecutor executor;
			var context = NewContext(out executor);

			// The key has one member, Id, so one value finds the row and two values throw.
			var row = context.ExecuteDataRow("Orders", 7);
			Assert.Equal(7, row.Field<int>("Id"));
			Assert.Throws<InvalidOperationException>(() => context.ExecuteDataRow("Orders", 7, 8));
		}

		[Fact]
		public void LookupByKeyFindsTheRowWhenTheKeyMemberIsNullable()
		{
			RecordingExecutor executor;
			// Marking the key Nullable still lets the int 7 match, and the value reads back as
			// int?.
			var context = NewContext(out executor, Fragment.Replace("IsPrimaryKey=\"true\"", "IsPrimaryKey=\"true\" Nullable=\"true\""));

			var row = context.ExecuteDataRow("Orders", 7);
			Assert.Equal(7, row.Field<int?>("Id"));
		}

		[Fact]
		public void QueryReferencePathWithoutNamespaceIsReportedAsNotFound()
		{
			// A query reference whose path has no namespace part.
			var reference = EntityModelBuilder.Create().DefineContainer().DefineQueryReference("Customers");
			reference.ReferencePath = "Customers";
			var context = new ValidationContext(new ServiceContainer());
			context.State["ModelNamespace"] = "ref:Self";

			// With ModelNamespace set in the validation state, the unresolved path is reported as
			// one FatalError rather than thrown.
			Validator.GetValidator(reference, context.Provider).Validate(context);
			var error = (ValidationError)Assert.Single(context.Errors);
			Assert.Equal(ValidationErrorLevel.FatalError, error.Level);
		}

		[Fact]
		public void NonTableQueryRefusesLinqAndChecksParameterCount()
		{
			RecordingExecutor executor;
			var context = NewContext(out executor);

			// Totals is a stored-procedure query, so LINQ over it throws, and passing two values
			// for its one parameter also throws. An unknown query name is an ArgumentException.
			Assert.Throws<InvalidOperationException>(() => context.GetDataQuery("Totals"));
			Assert.Throws<InvalidOperationException>(() => context.ExecuteQuery("Totals", 2024, 1));
			Assert.Throws<ArgumentException>(() => context.GetDataQuery("Missing"));
		}

		[Fact]
		public void ViewSortExpressionMustNameAProperty()
		{
			RecordingExecutor executor;
			var context = NewContext(out executor);
			var view = context.ExecuteQuery("Orders");

			view.SortExpression = "Amount desc";
			// The sort direction is normalized to upper case; a name that isn't a property throws.
			Assert.Equal("Amount DESC", view.SortExpression);
			Assert.Throws<ArgumentException>(() => view.SortExpression = "Unknown");
		}

		[Fact]
		public void ProviderWithoutOptionsGivesAManagerForEachTableQuery()
		{
			var model = new EntityDataModel();
			model.DataSources.Add(new RecordedTable { Name = "Orders", TableName = "tblOrders" });
			model.EntityModelFragment = Fragment;
			// The model is attached to a dummy workflow context with no service provider before
			// managers are asked for.
			model.AttachContext(new SelleZo.Sequence.Runtime.DummyWorkflowContext((SelleZo.Sequence.Runtime.IServiceProviderEx)null));

			// With no options given, the one table query yields one manager, whose only mandatory
			// field is the key's column fldId.
			var manager = new EntityDataModelPersistenceManagerProvider(model).GetPersistenceManagers().Single();
			Assert.Equal(new[] { "fldId" }, manager.GetMandatoryFields().Select(f => f.DbFieldName));
		}

		[Fact]
		public void OriginalValuesStoredInViewStateOnSelectFillADeleteAfterAPostback()
		{
			RecordingExecutor executor;
			var context = NewContext(out executor);
			var first = new SelleZo.Sequence.Web.UI.EntityDataSource { ID = "Orders", QueryName = "Orders" };
			first.ContextCreating += (s, e) => e.DataContext = context;
			var firstView = (SelleZo.Sequence.Web.UI.EntityDataSourceView)((System.Web.UI.IDataSource)first).GetView("DefaultView");
			// With original values stored, the select saves the returned row into the view's
			// state, which is serialized below as a postback would.
			firstView.StoreOriginalValuesInViewState = true;
			Assert.Single(firstView.Select(new System.Web.UI.DataSourceSelectArguments()).Cast<object>());
			var state = new System.Web.UI.ObjectStateFormatter().Serialize(((System.Web.UI.IStateManager)firstView).SaveViewState());

			// The next request's data source knows the row only by its key.
			var second = new SelleZo.Sequence.Web.UI.EntityDataSource { ID = "Orders", QueryName = "Orders", EnableDelete = true };
			// The second source shares the context but gets the row only through the loaded state.
			second.ContextCreating += (s, e) => e.DataContext = context;
			var secondView = (SelleZo.Sequence.Web.UI.EntityDataSourceView)((System.Web.UI.IDataSource)second).GetView("DefaultView");
			secondView.StoreOriginalValuesInViewState = true;
			((System.Web.UI.IStateManager)secondView).LoadViewState(new System.Web.UI.ObjectStateFormatter().Deserialize(state));
			object deleted = null;
			// Captures the original object and cancels, so the test sees what the delete would use
			// without deleting.
			second.Deleting += (s, e) => { deleted = e.OriginalObject; e.Cancel = true; };
			// Only the key Id = 7 is passed, with no old values, so Customer and Amount must come
			// from the stored state.
			secondView.Delete(new System.Collections.Hashtable { { "Id", 7 } }, new System.Collections.Hashtable());

			Assert.Equal("ACME", ((IDataRow)deleted).Field<string>("Customer"));
			Assert.Equal(250m, ((IDataRow)deleted).Field<decimal>("Amount"));
		}
	}
}

/*
 * Tests the file data parts. A CSV definition writes rows and reads them back with their types,
 * and its validator catches two fields that read the same column. A FileWriterActivity inside a
 * running workflow exports a filtered query to a CSV file. A spreadsheet definition writes and
 * reads rows and treats characters a cell can't hold as configured. Writers are driven as
 * BeginPage, BeginRow, one Write per field, EndRow, EndPage. NotificationsSqlTests runs an engine
 * in its own application domain to check a local-only notification service.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using SelleZo.Sequence;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Files.Data;
using SelleZo.Sequence.Files.Data.Activities;
using SelleZo.Sequence.Files.Data.Csv;
using SelleZo.Sequence.Files.Data.OpenXml;
using SelleZo.Sequence.Runtime;
using Xunit;

namespace SelleZo.Tests
{
	public class FilesDataCsvTests
	{
		/// <summary>
		/// The shared CSV layout has a header row, quoted fields and a comma delimiter. The en-US
		/// culture gives the "." decimal point and the M/d/yyyy dates the assertions expect. The
		/// second argument of each field is its source column, 0 to 3.
		/// </summary>
		static CsvFileDefinition Definition()
		{
			var definition = new CsvFileDefinition { FirstRowContainsHeaders = true, HasFieldsEnclosedInQuotes = true, Culture = CultureInfo.GetCultureInfo("en-US") };
			definition.FieldDelimiters.Add(new CsvFieldDelimiter(CsvFieldDelimiterType.Comma));
			definition.Fields.Add(new CsvFieldDefinition("Name", 0));
			definition.Fields.Add(new CsvFieldDefinition("Quantity", 1) { FieldType = FieldTypeKind.Int32 });
			definition.Fields.Add(new CsvFieldDefinition("Price", 2) { FieldType = FieldTypeKind.Decimal });
			definition.Fields.Add(new CsvFieldDefinition("Day", 3) { FieldType = FieldTypeKind.Date });
			return definition;
		}

		[Fact]
		public void RowsWrittenToACsvFileReadBackWithTheirDefinition()
		{
			FileDefinition definition = Definition();
			var stream = new MemoryStream();
			using (var writer = definition.GetDataWriter(stream))
			{
				writer.BeginPage();
				writer.BeginRow();
				writer.Write("Name", "Smith, John");
				writer.Write("Quantity", 3);
				writer.Write("Price", 1.5m);
				writer.Write("Day", new DateTime(2024, 2, 29));
				writer.EndRow();
				writer.BeginRow();
				writer.Write("Name", "Doe");
				writer.Write("Quantity", -7);
				// A null value is written as an empty cell and reads back as DBNull.
				writer.Write("Price", null);
				writer.Write("Day", new DateTime(2023, 12, 1));
				writer.EndRow();
				writer.EndPage();
				writer.Flush();
			}

			// Strips a leading byte order mark before comparing text.
			var text = Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF');
			// The name holding the separator is quoted; nothing else is.
			Assert.Equal(string.Join(Environment.NewLine, "Name,Quantity,Price,Day", "\"Smith, John\",3,1.5,2/29/2024", "Doe,-7,,12/1/2023"), text);

			// Reads from a new stream over the same bytes; values come back as int, decimal and
			// DateTime, following each field's FieldType.
			using (IDataReader reader = definition.GetDataReader(new MemoryStream(stream.ToArray())))
			{
				Assert.True(reader.Read());
				Assert.Equal("Smith, John", reader["Name"]);
				Assert.Equal(3, reader.GetInt32(reader.GetOrdinal("Quantity")));
				Assert.Equal(1.5m, reader["Price"]);
				Assert.Equal(new DateTime(2024, 2, 29), reader["Day"]);
				Assert.True(reader.Read());
				Assert.Equal(-7, reader["Quantity"]);
				// Ordinal 2 is Price, the third field.
				Assert.True(reader.IsDBNull(2));
				Assert.False(reader.Read());
			}
		}

		[Fact]
		public void ANameWithQuotesAndTheSeparatorReadsBackAsWritten()
		{
			FileDefinition definition = Definition();
			var stream = new MemoryStream();
			using (var writer = definition.GetDataWriter(stream))
			{
				writer.BeginPage();
				writer.BeginRow();
				// The name holds both quotes and the separator, so reading it back checks how the
				// writer escapes quotes inside a quoted field.
				writer.Write("Name", "Smith, \"Jr\"");
				writer.Write("Quantity", 1);
				writer.Write("Price", 2m);
				writer.Write("Day", new DateTime(2024, 1, 2));
				writer.EndRow();
				writer.EndPage();
				writer.Flush();
			}

			using (IDataReader reader = definition.GetDataReader(new MemoryStream(stream.ToArray())))
			{
				Assert.True(reader.Read());
				Assert.Equal("Smith, \"Jr\"", reader["Name"]);
			}
		}

		[Fact]
		public void ValidationReportsAFieldThatReadsAnotherFieldsColumn()
		{
			var definition = Definition();
			// "Total" reuses source index 2, which already belongs to "Price".
			definition.Fields.Add(new CsvFieldDefinition("Total", 2) { FieldType = FieldTypeKind.Decimal });

			var context = new ValidationContext(new ServiceContainer());
			Validator.GetValidator(definition, context.Provider).Validate(context);

			// Assert.Single requires the duplicate index to be the only problem in an otherwise
			// valid definition.
			var error = Assert.Single(context.Errors.Cast<ValidationError>());
			Assert.Equal(ValidationErrorLevel.Error, error.Level);
			Assert.Equal("Two or more fields have the same source index.", error.ErrorText);
		}

		[Serializable]
		public sealed class Order
		{
			public string Customer { get; set; }
			public int Count { get; set; }
			public decimal Amount { get; set; }
			public DateTime Due { get; set; }
		}

		/// <summary>
		/// A step whose view shows the test's orders to the steps after it (act.SourceActivity("Orders").Orders).
		/// </summary>
		[Serializable]
		[ActivityMetadata("{6E0D3A52-91B4-4F7C-8C2E-5D1A7B9F0E34}")]
		[ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
		public sealed class OrdersActivity : Activity
		{
			/// <summary>
			/// Stored through Get/Set under the key "Orders".
			/// </summary>
			public Order[] Orders
			{
				get { return Get<Order[]>("Orders"); }
				set { Set("Orders", value); }
			}

			/// <summary>
			/// Later steps reach the orders through this view, as the source query
			/// "act.SourceActivity(\"Orders\").Orders" below does.
			/// </summary>
			public override ActivityView GetView()
			{
				return new OrdersView(this);
			}
		}

		public sealed class OrdersView : ActivityView
		{
			public OrdersView(OrdersActivity activity) : base(activity) { }

			public Order[] Orders { get { return ((OrdersActivity)Activity).Orders; } }
		}

		[Fact]
		public void FileWriterStepWritesTheRowsOfItsSourceQueryToItsCsvFile()
		{
			string path = Path.GetTempFileName();
			var orders = new OrdersActivity { Name = "Orders", Orders = new[]
			{
				new Order { Customer = "ACME", Count = 3, Amount = 250m, Due = new DateTime(2024, 2, 29) },
				new Order { Customer = "Smith, John", Count = 0, Amount = 7.5m, Due = new DateTime(2023, 12, 1) },
				new Order { Customer = "Doe", Count = 1, Amount = 9m, Due = new DateTime(2023, 1, 2) },
			} };
			// The query keeps orders with Count > 0. This drops "Smith, John" (Count 0), so the
			// file gets two data rows and none of them needs quoting.
			var step = new FileWriterActivity { Name = "Export", SourceQuery = SqExpression.Object("act.SourceActivity(\"Orders\").Orders.Where(it.Count > 0)") };
			step.FileDataSourceDefinition.FileDefinition = Definition();
			// The file name is itself an expression, so the path is wrapped in quotes to make it a
			// string literal.
			step.FileDataSourceDefinition.FileName = SqExpression.Object("\"" + path + "\"");
			// One assignment a field, in the fields' order, as the designer makes them.
			foreach (var column in new[] { "Name=Customer", "Quantity=Count", "Price=Amount", "Day=Due" })
				step.QueryFieldAssignments.Add(new FileFieldAssignment { FieldName = column.Split('=')[0], Value = SqExpression.Object("ds.Item." + column.Split('=')[1]) });

			try
			{
				// The first lambda registers the two activity types with the runtime; the second
				// runs the test against the started engine.
				TestEngines.WithEngine(runtime => EngineServicesTests.Run(runtime, typeof(OrdersActivity), typeof(FileWriterActivity)), engine =>
				{
					using (EngineServicesTests.SignIn())
					{
						Workflow workflow = TestWorkflows.Flow("Export orders", orders, step);
						engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
						// The workflow is added through the design service and started by its Id;
						// the status is checked as soon as StartWorkflow returns.
						WorkflowInstance instance = engine.GetServiceWithCheck<IWorkflowExecutionService>().StartWorkflow(workflow.Id);
						Assert.Equal(WorkflowInstanceStatus.Completed, instance.Status);
					}
				});

				// 250m is written as "250" with no decimal places, and the rows stay in source
				// order.
				Assert.Equal(new[] { "Name,Quantity,Price,Day", "ACME,3,250,2/29/2024", "Doe,1,9,1/2/2023" }, File.ReadAllText(path).TrimStart('\uFEFF').Split(new[] { Environment.NewLine }, StringSplitOptions.None));
			}
			finally
			{
				// Deletes the temp file even when the workflow or an assertion fails.
				File.Delete(path);
			}
		}

		/// <summary>
		/// Name is read from column 0 and Quantity from column 2, so column 1 stays unused.
		/// handling decides what happens to characters a cell can't store.
		/// </summary>
		static OpenXmlFileDefinition Spreadsheet(InvalidCharacterHandlingMethod handling)
		{
			var definition = new OpenXmlFileDefinition { SheetName = "Orders", FirstRowContainsHeaders = true, InvalidCharacterHandling = handling, Culture = CultureInfo.GetCultureInfo("en-US") };
			definition.Fields.Add(new OpenXmlFieldDefinition("Name") { SourceIndex = 0 });
			definition.Fields.Add(new OpenXmlFieldDefinition("Quantity") { SourceIndex = 2, FieldType = FieldTypeKind.Int32 });
			return definition;
		}

		/// <summary>
		/// Writes each row as Name = row[0] and Quantity = row[1], then returns a new stream over
		/// the written bytes, positioned at the start and ready for GetDataReader.
		/// </summary>
		static MemoryStream Write(FileDefinition definition, params object[][] rows)
		{
			var stream = new MemoryStream();
			using (var writer = definition.GetDataWriter(stream))
			{
				writer.BeginPage();
				foreach (var row in rows)
				{
					writer.BeginRow();
					writer.Write("Name", row[0]);
					writer.Write("Quantity", row[1]);
					writer.EndRow();
				}
				writer.EndPage();
			}
			return new MemoryStream(stream.ToArray());
		}

		[Fact]
		public void SpreadsheetWrittenThroughItsDefinitionReadsBackWithTheSameRows()
		{
			var definition = Spreadsheet(InvalidCharacterHandlingMethod.Throw);

			using (IDataReader reader = definition.GetDataReader(Write(definition, new object[] { "ACME", 3 }, new object[] { "Doe", null })))
			{
				Assert.True(reader.Read());
				Assert.Equal("ACME", reader["Name"]);
				Assert.Equal(3, reader["Quantity"]);
				Assert.True(reader.Read());
				Assert.Equal("Doe", reader["Name"]);
				// The null Quantity written above reads back as DBNull.
				Assert.True(reader.IsDBNull(reader.GetOrdinal("Quantity")));
				Assert.False(reader.Read());
			}
		}

		[Fact]
		public void CharacterASpreadsheetCellCantHoldIsHandledAsTheDefinitionSays()
		{
			foreach (var handling in new[] { InvalidCharacterHandlingMethod.Remove, InvalidCharacterHandlingMethod.Replace })
			{
				var definition = Spreadsheet(handling);
				using (IDataReader reader = definition.GetDataReader(Write(definition, new object[] { "AC\u0001ME", 1 })))
				{
					Assert.True(reader.Read());
					Assert.Equal(handling == InvalidCharacterHandlingMethod.Remove ? "ACME" : "AC?ME", reader["Name"]);
				}
			}
			// With Throw, writing itself fails with ArgumentException, before any read.
			Assert.Throws<ArgumentException>(() => Write(Spreadsheet(InvalidCharacterHandlingMethod.Throw), new object[] { "AC\u0001ME", 1 }));
		}
	}

	public class NotificationsSqlTests
	{
		/// <summary>
		/// The notification service reads the process configuration once, so the engine runs in a
		/// domain of its own with its own configuration file.
		/// </summary>
		static string RunInDomain(string engineSection, CrossAppDomainDelegate job)
		{
			// Declares the services, persistence and notifications sections, writes the given
			// engine section beneath them, and runs job in a new domain named "notifications" that
			// uses this file. It returns the string the job stored.
			string path = TestEngines.WriteConfiguration(TestEngines.ServicesSection + TestEngines.PersistenceSection
				+ "<section name=\"notifications\" type=\"SelleZo.Sequence.Configuration.NotificationServiceConfigurationSection, SelleZo.Sequence\" />",
				"<sequence.engine>" + engineSection + "</sequence.engine>");
			return TestEngines.RunInDomain<string>("notifications", path, job);
		}

		/// <summary>
		/// Runs inside the child domain. It starts an engine, subscribes, sends one notification
		/// and stores "&lt;service type name&gt;:&lt;received&gt;" as the domain's "result" data
		/// for the parent to read.
		/// </summary>
		static void NotifyThroughTheEngine()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run();
			try
			{
				var notifications = engine.GetService<INotificationService>();
				string received = null;
				notifications.Receive += (s, e) => received = e.Origination + ":" + e.Message.Scope + ":" + ((NotificationMessage<int>)e.Message).Value;
				notifications.Notify(new NotificationMessage<int>("orders") { Value = 42 });
				// Read right after Notify, so the expected result depends on Receive having fired
				// by this point.
				AppDomain.CurrentDomain.SetData("result", notifications.GetType().Name + ":" + received);
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		[Fact]
		public void LocalOnlyServiceListedInTheEngineDeliversNotificationsToItsSubscribers()
		{
			var result = RunInDomain(
				"<services><add type=\"SelleZo.Sequence.Notifications.Sql.SqlServiceBrokerNotificationServiceFactory, SelleZo.Sequence.Notifications.Sql\" /></services>"
				+ "<persistence><database provider=\"System.Data.SqlClient\" connectionString=\"Data Source=127.0.0.1,1;Initial Catalog=Sequence;Integrated Security=True\" /></persistence>"
				+ "<notifications enabled=\"true\" localOnly=\"true\" scope=\"tests\" />",
				NotifyThroughTheEngine);

			// Expected parts: the service's type name, origin Local, scope "orders", value 42.
			Assert.Equal("SqlServiceBrokerNotificationServiceFactory:Local:orders:42", result);
		}
	}
}

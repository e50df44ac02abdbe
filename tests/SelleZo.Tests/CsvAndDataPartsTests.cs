using System;
using System.ComponentModel.Design;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Files.Data;
using SelleZo.Sequence.Files.Data.Csv;
using SelleZo.Sequence.Runtime;
using Xunit;

namespace SelleZo.Tests
{
	public class FilesDataCsvTests
	{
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
				writer.Write("Price", null);
				writer.Write("Day", new DateTime(2023, 12, 1));
				writer.EndRow();
				writer.EndPage();
				writer.Flush();
			}

			var text = Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF');
			// The name holding the separator is quoted; nothing else is.
			Assert.Equal(string.Join(Environment.NewLine, "Name,Quantity,Price,Day", "\"Smith, John\",3,1.5,2/29/2024", "Doe,-7,,12/1/2023"), text);

			using (IDataReader reader = definition.GetDataReader(new MemoryStream(stream.ToArray())))
			{
				Assert.True(reader.Read());
				Assert.Equal("Smith, John", reader["Name"]);
				Assert.Equal(3, reader.GetInt32(reader.GetOrdinal("Quantity")));
				Assert.Equal(1.5m, reader["Price"]);
				Assert.Equal(new DateTime(2024, 2, 29), reader["Day"]);
				Assert.True(reader.Read());
				Assert.Equal(-7, reader["Quantity"]);
				Assert.True(reader.IsDBNull(2));
				Assert.False(reader.Read());
			}
		}

		[Fact]
		public void ValidationReportsAFieldThatReadsAnotherFieldsColumn()
		{
			var definition = Definition();
			definition.Fields.Add(new CsvFieldDefinition("Total", 2) { FieldType = FieldTypeKind.Decimal });

			var context = new ValidationContext(new ServiceContainer());
			Validator.GetValidator(definition, context.Provider).Validate(context);

			var error = Assert.Single(context.Errors.Cast<ValidationError>());
			Assert.Equal(ValidationErrorLevel.Error, error.Level);
			Assert.Equal("Two or more fields have the same source index.", error.ErrorText);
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
			string path = TestEngines.WriteConfiguration(TestEngines.ServicesSection + TestEngines.PersistenceSection
				+ "<section name=\"notifications\" type=\"SelleZo.Sequence.Configuration.NotificationServiceConfigurationSection, SelleZo.Sequence\" />",
				"<sequence.engine>" + engineSection + "</sequence.engine>");
			return TestEngines.RunInDomain<string>("notifications", path, job);
		}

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

			Assert.Equal("SqlServiceBrokerNotificationServiceFactory:Local:orders:42", result);
		}
	}
}

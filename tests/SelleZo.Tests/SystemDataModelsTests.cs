using System;
using System.Data;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The system data models that 033 ships, read and written by the jobs that name them, over the tests' memory system
	/// tables kept under the ids the models give their tables.
	/// </summary>
	public class SystemDataModelsTests : IDisposable
	{
		/// <summary>The temporary attachments' table of the shipped sys.internal:Attachments model.</summary>
		static readonly Guid TemporaryAttachmentsTable = new Guid("0e6f0019-9274-4831-a705-c8ce740f4468");

		public void Dispose()
		{
			MemorySystemDataSourceProvider.Tables.Clear();
		}

		/// <summary>An engine with the entity model workspace, over the tests' memory definition store and system tables.</summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Data.EntityModelWorkspaceService, SelleZo.Sequence.Extensions\" />"
				+ "</services><persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence></sequence.engine>");
		}

		[Fact]
		public void ExpiredTemporaryAttachmentsCleanerDeletesAnUploadPastTheExpirationPeriodAndKeepsAFreshOne()
		{
			var uploads = new DataTable("tblTemporaryAttachments");
			uploads.PrimaryKey = new[] { uploads.Columns.Add("fldGuid", typeof(Guid)) };
			uploads.Columns.Add("fldFileName", typeof(string));
			uploads.Columns.Add("fldContentType", typeof(string));
			uploads.Columns.Add("fldContentLength", typeof(int));
			uploads.Columns.Add("fldContent", typeof(byte[]));
			uploads.Columns.Add("fldCreationDate", typeof(DateTime));
			uploads.Rows.Add(Guid.NewGuid(), "old.txt", "text/plain", 1, new byte[] { 1 }, DateTime.UtcNow.AddHours(-3));
			uploads.Rows.Add(Guid.NewGuid(), "new.txt", "text/plain", 1, new byte[] { 2 }, DateTime.UtcNow.AddMinutes(-5));
			MemorySystemDataSourceProvider.Tables[TemporaryAttachmentsTable] = uploads;

			TestEngines.WithEngine(Run, engine =>
			{
				bool abort = false;
				new ExpiredTemporaryAttachmentsCleaner().DeleteExpiredTemporaryAttachments(engine, TimeSpan.FromHours(1), ref abort);
			});

			Assert.Equal(new[] { "new.txt" }, uploads.Rows.Cast<DataRow>().Select(r => (string)r["fldFileName"]).ToArray());
		}
	}

	/// <summary>
	/// The employees' and the departments' views of the shipped sys.internal:Recipients model, in the tests' memory
	/// system tables under the ids the model gives them: the users alice (7) and bob (8), the departments Head office (1)
	/// and Sales (3).
	/// </summary>
	static class RecipientsTables
	{
		/// <summary>A step that sends a message and waits; its message's recipient picker has the default lists.</summary>
		[Serializable]
		[ActivityMetadata(MessageStep.TypeId)]
		[ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
		public sealed class MessageStep : Activity, IMessageActivity
		{
			public const string TypeId = "{8E41C0A7-2B5D-4F93-A6C1-5D0E7B3F9A24}";

			public Message Message { get { return GetOrCreate<Message>("Message"); } }

			protected internal override void Execute(ActivityExecutionContext ctx)
			{
				ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.Pending);
			}
		}

		internal static void Add()
		{
			var users = new DataTable("ViewComboEmpNew");
			users.PrimaryKey = new[] { users.Columns.Add("fldid", typeof(string)) };
			users.Columns.Add("EmpId", typeof(int));
			users.Columns.Add("EmpName", typeof(string));
			users.Columns.Add("Email", typeof(string));
			users.Rows.Add("7", 7, "Alice Lee", "alice@example.org");
			users.Rows.Add("8", 8, "Bob Ray", "bob@example.org");
			MemorySystemDataSourceProvider.Tables[new Guid("06e91e23-eecc-4d7e-bd2d-1b5653b7312a")] = users;

			var departments = new DataTable("ViewDepartmentsWithoutQueue");
			departments.PrimaryKey = new[] { departments.Columns.Add("fldid", typeof(int)) };
			departments.Columns.Add("fldName", typeof(string));
			departments.Rows.Add(1, "Head office");
			departments.Rows.Add(3, "Sales");
			MemorySystemDataSourceProvider.Tables[new Guid("bc746e44-809c-4f39-85af-b29598dd4419")] = departments;
		}
	}
}

using System;
using System.Data;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;
using SelleZo.Tests.Persistence;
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
}

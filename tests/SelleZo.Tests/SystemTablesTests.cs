/*
 * Builds an engine from a temporary configuration file that lists only the definition service, a
 * memory definition provider and the database system data source provider. It then checks which
 * system tables the data manager registers. The test reads the definitions of core tables and asks
 * for the definition view of every system table the provider lists. Finally it registers the
 * tables of four further assemblies and reads one of them back.
 */
using System;
using System.IO;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	public class SystemTablesTests
	{
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// A unique temp file per run, so separate runs never share a configuration.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"sequence.engine\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineConfigurationSectionGroup, SelleZo.Sequence\">"
				+ "<section name=\"services\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineServiceConfigurationSection, SelleZo.Sequence\" />"
				+ "<section name=\"persistence\" type=\"SelleZo.Sequence.Configuration.WorkflowEnginePersistenceConfigurationSection, SelleZo.Sequence\" />"
				+ "</sectionGroup></configSections><sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" /></services>"
				+ "<persistence><database provider=\"System.Data.SqlClient\" connectionString=\"Data Source=127.0.0.1;Initial Catalog=Sequence;Connect Timeout=1\" />"
				+ "<providers>"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.Data.DbSystemDataSourceProvider, SelleZo.Sequence.Data\" />"
				+ "</providers></persistence>"
				+ "</sequence.engine></configuration>");

			// The true argument allows the setup's non-public constructor; the engine type and
			// file path are set before Run.
			var setup = (WorkflowEngineSetup)Activator.CreateInstance(typeof(WorkflowEngineSetup), true);
			setup.EngineType = typeof(WorkflowEngine);
			setup.ConfigurationFile = path;
			return runtime.Run(setup);
		}

		/// <summary>
		/// The SQL Server system tables as the engine lists its system data source provider: the data
		/// manager registers the core's tables, then those each part registers from its own assembly,
		/// with no id twice, and every view a table names is a type that loads.
		/// </summary>
		[Fact]
		public void DataManagerRegistersTheSqlSystemTablesOfTheCoreAndOfEachPart()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = Run(runtime);
			try
			{
				SystemDataManager manager = engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager;

				// Credentials are a system table keyed on a single field, and a definition view
				// must exist for them.
				var credentials = (DbSystemTableDataSourceDefinition)manager.GetDataSourceDefinition(CredentialDefinition.TableDataSourceGuid);
				Assert.Equal("dbo.tblCredentials", credentials.TableFullName);
				Assert.Equal(new[] { "fldGuid" }, credentials.KeyFields);
				Assert.NotNull(manager.GetSystemDefinitionView(CredentialDefinition.TableDataSourceGuid));

				// Attachments are written by the forms at run time: a plain table, not a cached system table.
				DbPredefinedDataSourceDefinition attachments = manager.GetDataSourceDefinition(DbSystemTableDataSourceDefinition.TableAttachments);
				Assert.IsNotType<DbSystemTableDataSourceDefinition>(attachments);
				Assert.True(attachments.IsUpdatable);
				Assert.False(attachments.SupportsCaching);

				// Asking for the view of each listed system table fails the test if any table
				// names a view type that does not load.
				foreach (var table in engine.GetDataProviderWithCheck<IDbSystemDataSourceProvider>().GetSystemTablesDataSources().OfType<DbSystemTableDataSourceDefinition>())
					manager.GetSystemDefinitionView(table.Id);

				// Each call registers the system tables declared in that assembly; per the test's
				// contract, none of their ids may clash with one already registered.
				manager.RegisterDataSourceDefinition(typeof(SelleZo.Sequence.AzureServiceBus.AzureServiceBusConsumerDefinitionService).Assembly);
				manager.RegisterDataSourceDefinition(typeof(SelleZo.Sequence.Jobs.Design.Services.DesigntimeJobsHostManagementService).Assembly);
				manager.RegisterDataSourceDefinition(typeof(SelleZo.Sequence.Net.Email.EmailDefinitionService).Assembly);
				manager.RegisterDataSourceDefinition(typeof(SelleZo.Sequence.SAPConnector.SAPRuntime).Assembly);

				// One of the newly registered tables is read back by id, which shows the
				// registration took effect.
				var serviceBus = (DbSystemTableDataSourceDefinition)manager.GetDataSourceDefinition("99D52A6E-009C-4D55-8771-B59C051B0BE9");
				Assert.Equal(new[] { "fldGuid" }, serviceBus.KeyFields);
			}
			finally
			{
				runtime.Shutdown();
			}
		}
	}
}

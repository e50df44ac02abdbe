/*
 * Tests workflow and dashboard deployment: an engine built from configuration XML with in-memory
 * providers exports a workflow or a dashboard filter to a package, and parts of the import are
 * then run against it. The engine has no SQL Server system database. The tests therefore read the
 * package through the service's own methods and call single import steps (the deployment managers
 * for workflow elements, system tables and dashboard tables) instead of the whole import. System
 * tables live in the static Tables dictionary of MemorySystemDataSourceProvider. The constructor
 * and some tests fill it and Dispose clears it, so each test instance xUnit creates starts with
 * only the extra-objects table. Every test signs in through SignIn and writes its package to a new
 * temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	public class DeploymentTests : IDisposable
	{
		/// <summary>
		/// SignIn impersonates this user unrestricted, as both the acting and the original user.
		/// </summary>
		static readonly TestUser Designer = new TestUser { UserId = 7, UserName = "designer", DisplayName = "Designer", IsAdministrator = true, IsDeveloper = true };

		/// <summary>
		/// Ids under which the tests register the consumers and job hosts tables; the data manager
		/// later looks a table up by such an id.
		/// </summary>
		static readonly Guid ConsumersTable = new Guid("e1e33b70-8261-441f-af3a-f3597cf9308a");
		static readonly Guid HostsTable = new Guid("578BFAA1-B813-4224-B8A4-473784EA514A");

		/// <summary>
		/// The system tables of the test's database: the extra-objects table, where a workflow's external files are
		/// listed (the test's workflows have none), and those a test adds.
		/// </summary>
		public DeploymentTests()
		{
			// The id is parsed from the definition's string constant, so the table is registered
			// under the id the deployment code uses.
			Table("tblExtraObjects", new Guid(DbSystemTableDataSourceDefinition.TableExtraObjects));
		}

		public void Dispose()
		{
			// Tables is static and shared by every test instance, so it must be emptied after each
			// test.
			MemorySystemDataSourceProvider.Tables.Clear();
		}

		/// <summary>A system table keyed by fldGuid, with a name column and the rows of the given names.</summary>
		static DataTable Table(string name, Guid id, params string[] rows)
		{
			var table = new DataTable(name);
			// fldGuid is the primary key, and each given name becomes a row with a new Guid.
			table.PrimaryKey = new[] { table.Columns.Add("fldGuid", typeof(Guid)) };
			table.Columns.Add("fldName", typeof(string));
			foreach (string row in rows)
				table.Rows.Add(Guid.NewGuid(), row);
			// The indexer replaces any table already registered under the same id.
			MemorySystemDataSourceProvider.Tables[id] = table;
			return table;
		}

		/// <summary>
		/// The data model service of an engine whose workspace holds no data models: the workflow
		/// packages of these tests carry none, so an import hands it none to change.
		/// </summary>
		public sealed class NoDataModels : WorkflowEngineService, IEntityDataModelService
		{
			public IEnumerable<EntityNamespace> GetSystemNamespaces() { return Enumerable.Empty<EntityNamespace>(); }
			public IEnumerable<EntityNamespace> GetUserNamespaces() { return Enumerable.Empty<EntityNamespace>(); }
			public IEnumerable<EntityNamespace> GetExternalNamespaces() { return Enumerable.Empty<EntityNamespace>(); }
			public void RegisterDataModel(Assembly assembly) { }
			public EntityDataModel GetDataModel(EntityNamespace ns) { throw new NotSupportedException(); }
			public EntityDataModel CreateUserDataModel(EntityNamespace ns) { throw new NotSupportedException(); }
			public void AddUserDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public void UpdateUserDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public void DeleteUserDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public EntityDataModel CreateExternalDataModel(EntityNamespace ns, string tableName) { throw new NotSupportedException(); }
			public void AddExternalDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public void UpdateExternalDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }
			public void DeleteExternalDataModel(EntityDataModel dataModel) { throw new NotSupportedException(); }

			public void ModifyDataModels(IEnumerable<EntityDataModel> dataModels)
			{
				// An empty sequence is accepted; any data model in an import throws, so a package
				// carrying models fails instead of being silently ignored.
				if (dataModels.Any())
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// An engine from configuration: the core's workflow services, the deployment service, and the
		/// tests' memory providers in the persistence section.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// Only the start, empty and end activity types are registered, since the workflows
			// here use EmptyActivity for their middle step.
			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EmptyActivity), typeof(EndEventActivity));

			// Besides the workflow services, the configuration adds the deployment, form,
			// monitoring and dashboard deployment services that the dashboard tests need, and
			// registers ButtonField under a fixed field type id.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AuthorizationService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.ObsService, SelleZo.Sequence\" />"
				+ "<add type=\"" + typeof(NoDataModels).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.Deployment.DeploymentService, SelleZo.Sequence.Deployment\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.FormDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.FormDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Monitoring.MonitoringService, SelleZo.Sequence.Monitoring\" />"
				+ "<add type=\"SelleZo.Sequence.Deployment.Dashboard.DashboardDeploymentService, SelleZo.Sequence.Deployment\" />"
				+ "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" fieldTypes=\"b4d0488d-e0ff-4d72-b935-c42d2a733973=" + typeof(SelleZo.Sequence.Forms.ButtonField).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemoryExecutionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"8:bob:pw:Bob:Ray\" groups=\"3:Sales:0\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryMonitoringDataProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence>"
				+ "</sequence.engine>");
		}

		static SecurityContext SignIn()
		{
			// The returned context is disposed by the callers' using blocks, which ends the
			// impersonation.
			return SecurityManager.Impersonate(new AuthenticatedUser(Designer, Designer, null), true);
		}

		/// <summary>
		/// A workflow (Start, Review, End) in its own space, stored through the design service.
		/// </summary>
		static Workflow AddWorkflow(IWorkflowEngine engine, WorkflowSpaceAuthorizationMode mode = WorkflowSpaceAuthorizationMode.RoleBased)
		{
			var space = new WorkflowSpace { Name = "Deployed" };
			// The authorization mode is set before the space is stored, so it is saved with the
			// space.
			space.Authorization.AuthorizationMode = mode;
			Workflow workflow = TestWorkflows.Flow("Leave request", new EmptyActivity { Name = "Review" });
			var design = engine.GetServiceWithCheck<IWorkflowDesignService>();
			design.AddWorkflowSpace(space);
			// The workflow is attached through an edit context on the stored space, and nothing is
			// saved until SubmitChanges.
			using (WorkflowEditContext context = design.RequestEditContext(design.GetWorkflowSpace(space.Id)))
			{
				((WorkflowSpace)context.RootWorkflowElement).Workflows.Add(workflow);
				context.SubmitChanges();
			}
			// The workflow is read back through the definition service, so the caller holds the
			// stored form, with its stored ids.
			return engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
		}

		static string Export(IWorkflowEngine engine, Guid workflowId, string folder)
		{
			var deployment = engine.GetServiceWithCheck<IDeploymentService>();
			string packagePath = Path.Combine(folder, "workflow.pkg");
			DeploymentDefinition definition = deployment.CreateExportDefinitions(packagePath, folder, workflowId);
			// Export returns the package as bytes, which are written to the same path the
			// definition names, so a later import can read it there.
			byte[] package = deployment.Export(definition);
			File.WriteAllBytes(packagePath, package);
			return packagePath;
		}

		static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "deploy-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		[Fact]
		public void ExportedWorkflowImportsBackAsTheSameWorkflow()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					Workflow workflow = AddWorkflow(engine);
					string folder = NewFolder();
					string packagePath = Export(engine, workflow.Id, folder);

					engine.GetServiceWithCheck<IWorkflowDesignService>().DeleteWorkflow(workflow);
					Workflow gone;
					// The workflow is confirmed gone, so only the import can bring it back.
					Assert.False(engine.GetServiceWithCheck<IWorkflowDefinitionService>().TryGetWorkflow(workflow.Id, out gone));

					// The package is read back as the service reads it for an import; of the import's
					// steps only the workflow elements one runs here: the others (database objects,
					// system tables) open the SQL Server system database, which the tests lack.
					var deployment = engine.GetServiceWithCheck<IDeploymentService>();
					// The objects list read from the package is passed straight to
					// CreateImportDefinitions, as the service's own import would pass it.
					string objects = deployment.GetObjectsListFromPackage(packagePath, ImportType.Import);
					var definition = (ImportDefinitions)deployment.CreateImportDefinitions(objects, packagePath, folder, ImportType.Import);
					// GetDeploymentPackage lives on the concrete DeploymentService, not on the
					// interface.
					var service = (DeploymentService)deployment;
					using (DeploymentPackage package = service.GetDeploymentPackage(definition))
					{
						// The manager receives the definition both through its Definition property
						// and as an argument to Import.
						new SelleZo.Sequence.Deployment.DeploymentManagers.WorkflowElementsDeploymentManager(service) { Definition = definition }.Import(package, definition);
					}

					Workflow imported = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
					Assert.Equal("Leave request", imported.Name);
					Assert.Equal(new[] { "Start", "Review", "End" }, imported.Activities.Select(a => a.Name));
					// The import keeps the exported activity ids instead of issuing new ones.
					Assert.Equal(workflow.Activities.Select(a => a.Id), imported.Activities.Select(a => a.Id));
					// Links are compared by their source and target ids, in order.
					Assert.Equal(workflow.Links.Select(l => l.SourceActivityId + ">" + l.TargetActivityId),
						imported.Links.Select(l => l.SourceActivityId + ">" + l.TargetActivityId));
				}
			});
		}

		[Fact]
		public void PackageWithoutItsWorkflowElementsIsRefused()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					Workflow workflow = AddWorkflow(engine);
					string folder = NewFolder();
					string packagePath = Export(engine, workflow.Id, folder);

					// The workflow elements part is taken out of the exported package.
					using (Package package = Package.Open(packagePath, FileMode.Open, FileAccess.ReadWrite))
					{
						// Single requires exactly one part whose name ends with
						// WorkflowElements.xml, compared without regard to case.
						PackagePart part = package.GetParts().Single(p => p.Uri.OriginalString.EndsWith("WorkflowElements.xml", StringComparison.OrdinalIgnoreCase));
						package.DeletePart(part.Uri);
					}

					var deployment = engine.GetServiceWithCheck<IDeploymentService>();
					// With that part deleted, building the import definitions fails with this
					// exact message.
					var ex = Assert.Throws<DeploymentException>(() => deployment.CreateImportDefinitions(string.Empty, packagePath, folder, ImportType.Import));
					Assert.Equal("Deployment definitions file not found.", ex.Message);
				}
			});
		}
	
		/// <summary>
		/// Passes an empty objects list, as the refused-package test does.
		/// </summary>
		static ImportDefinitions ImportDefinitions(IWorkflowEngine engine, string packagePath, string folder)
		{
			return (ImportDefinitions)engine.GetServiceWithCheck<IDeploymentService>().CreateImportDefinitions(string.Empty, packagePath, folder, ImportType.Import);
		}

		[Fact]
		public void SystemTableRowsTravelWithTheWorkflowButNotThoseOfTheNonDeploymentList()
		{
			// Both tables are registered before the engine is built; consumers gets one row,
			// Orders, and job hosts one row, host-1.
			DataTable consumers = Table("tblWebServiceConsumers", ConsumersTable, "Orders");
			Table("tblJobHosts", HostsTable, "host-1");
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					string folder = NewFolder();
					string packagePath = Export(engine, AddWorkflow(engine).Id, folder);
					var service = (DeploymentService)engine.GetServiceWithCheck<IDeploymentService>();
					ImportDefinitions definition = ImportDefinitions(engine, packagePath, folder);
					SystemDataManager data = engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager;
					using (DeploymentPackage package = service.GetDeploymentPackage(definition))
					{
						// Package paths inside the archive use a backslash.
						Assert.True(package.FileExists("SystemTables\\tblWebServiceConsumers.xml"));
						// The job hosts are an engine's own (the jobs step maps them): on the non-deployment list.
						Assert.False(package.FileExists("SystemTables\\tblJobHosts.xml"));

						// An engine whose store lacks the consumer: the import's system tables step adds it.
						consumers.Rows.Clear();
						// The rows are cleared in the very DataTable the provider holds, and
						// RefreshAll is called so that the data manager works from the emptied
						// table.
						data.RefreshAll();
						// Only the system tables step runs.
						new SelleZo.Sequence.Deployment.DeploymentManagers.SystemTablesDeploymentManager(service).Import(package, definition);
					}
					// The consumer's row is back, taken from the package.
					Assert.Equal(new[] { "Orders" }, data.GetData(ConsumersTable).Tables[0].AsEnumerable().Select(r => r.Field<string>("fldName")));
				}
			});
		}

		[Fact]
		public void ImportsMappingsStepListsThePackagesUsersAndGroups()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					// The space is organization-based, and the workflow is granted to user 8 and
					// to group 3.
					Workflow workflow = AddWorkflow(engine, WorkflowSpaceAuthorizationMode.OrganizationBased);
					var authorization = engine.GetServiceWithCheck<IAuthorizationService>();
					authorization.AddWorkflowPermission(new Permission(workflow.Id, 8, null, ActivityPermissionAccess.Resubmit, Guid.Empty, ProcessRole.None, false, CascadeType.None, false));
					authorization.AddWorkflowPermission(new Permission(workflow.Id, null, 3, ActivityPermissionAccess.Resubmit, Guid.Empty, ProcessRole.None, false, CascadeType.None, false));
					string folder = NewFolder();
					string packagePath = Export(engine, workflow.Id, folder);

					// The service's own GetMappings is called with true on the import definitions
					// built from the package.
					var mappings = ((DeploymentService)engine.GetServiceWithCheck<IDeploymentService>()).GetMappings(ImportDefinitions(engine, packagePath, folder), true);
					// The package's user is listed as bob and its group as Sales.
					Assert.Equal(new[] { "bob" }, mappings.Select(m => m.SourceMemberInfo).OfType<SelleZo.Sequence.Deployment.Mappings.UserInfo>().Select(u => u.UserName));
					Assert.Equal(new[] { "Sales" }, mappings.Select(m => m.SourceMemberInfo).OfType<SelleZo.Sequence.Deployment.Mappings.GroupInfo>().Select(g => g.DisplayName));
					// The first mapping targets user id 8, so the package's user is matched to the
					// engine's own bob.
					Assert.Equal(8, ((SelleZo.Sequence.Deployment.Mappings.UserInfo)mappings.First().TargetMemberInfo).Id);
				}
			});
		}
	
		[Fact]
		public void ADashboardFiltersFormTravelsWithItsDatabaseObjectsAndImportsBack()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					var form = new SelleZo.Sequence.Forms.DashboardFilterForm { Title = "Regions" };
					var forms = engine.GetServiceWithCheck<IFormDesignService>();
					forms.AddForm(form);
					var monitoring = engine.GetServiceWithCheck<SelleZo.Sequence.Monitoring.IMonitoringDesignService>();
					var filter = monitoring.CreateDashboardFilter();
					filter.Name = "Regions";
					filter.FormId = form.Id;
					// The filter is linked to the form through FormId before it is saved, so its
					// export takes the form along.
					monitoring.UpdateDashboardFilter(filter);

					// The service's whole export: its database-objects, filter-form and tables steps (the tables step reads the
					// monitoring tables from the system database, which the tests lack, and reports each as failed).
					var dashboards = engine.GetServiceWithCheck<SelleZo.Sequence.Deployment.Dashboard.IDashboardDeploymentService>();
					var service = (SelleZo.Sequence.Deployment.Dashboard.DashboardDeploymentService)dashboards;
					string folder = NewFolder();
					// One item names the filter by its id and name, with "Dashboard Filter" as its
					// item type.
					var items = new SelleZo.Sequence.Deployment.Dashboard.DashboardDeploymentItemCollection { new SelleZo.Sequence.Deployment.Dashboard.DashboardDeploymentItem(filter.Id, "Regions", "Dashboard Filter") };
					// The export returns the package as bytes; this test never writes it to the
					// path it gives.
					byte[] bytes = dashboards.Export(dashboards.CreateExportDefinitions(Path.Combine(folder, "dashboard.pkg"), folder, items));

					// The form is deleted so that only the import can bring it back.
					forms.DeleteForm(form);
					var import = (SelleZo.Sequence.Deployment.Dashboard.DashboardImportDefinition)dashboards.CreateImportDefinitions(bytes, false, folder);
					// The package is opened from the exported bytes, not from a file.
					using (var package = new DeploymentPackage(bytes, true))
					{
						// The database objects' import opens the SQL Server system database, which the tests lack.
						Assert.True(package.FileExists("DatabaseObjects.xml"));
						// Only the workflow elements step runs, and it recreates the form with its
						// original id.
						new SelleZo.Sequence.Deployment.Dashboard.DeploymentManagers.WorkflowElementsDashboardDeploymentManager(service).Import(package, import);
					}
					// The form is read back by its original id and still carries its title.
					Assert.Equal("Regions", engine.GetServiceWithCheck<IFormDefinitionService>().GetForm<SelleZo.Sequence.Forms.DashboardFilterForm>(form.Id).Title);
				}
			});
		}

		[Fact]
		public void ADashboardPackageWhoseTablesFailedToExportImportsWithoutThem()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				using (SignIn())
				{
					var form = new SelleZo.Sequence.Forms.DashboardFilterForm { Title = "Regions" };
					engine.GetServiceWithCheck<IFormDesignService>().AddForm(form);
					var monitoring = engine.GetServiceWithCheck<SelleZo.Sequence.Monitoring.IMonitoringDesignService>();
					var filter = monitoring.CreateDashboardFilter();
					filter.Name = "Regions";
					filter.FormId = form.Id;
					monitoring.UpdateDashboardFilter(filter);

					// The tables step's export fails on each table with the tests' database provider, which is not SQL Server's.
					var dashboards = engine.GetServiceWithCheck<SelleZo.Sequence.Deployment.Dashboard.IDashboardDeploymentService>();
					var service = (SelleZo.Sequence.Deployment.Dashboard.DashboardDeploymentService)dashboards;
					string folder = NewFolder();
					var items = new SelleZo.Sequence.Deployment.Dashboard.DashboardDeploymentItemCollection { new SelleZo.Sequence.Deployment.Dashboard.DashboardDeploymentItem(filter.Id, "Regions", "Dashboard Filter") };
					byte[] bytes = dashboards.Export(dashboards.CreateExportDefinitions(Path.Combine(folder, "dashboard.pkg"), folder, items));

					// The import definitions are built from the same bytes, with false passed as
					// in the previous test.
					var import = (SelleZo.Sequence.Deployment.Dashboard.DashboardImportDefinition)dashboards.CreateImportDefinitions(bytes, false, folder);
					using (var package = new DeploymentPackage(bytes, true))
					{
						// The tables that were not exported are skipped.
						new SelleZo.Sequence.Deployment.Dashboard.DeploymentManagers.TablesDashboardDeploymentManager(service).Import(package, import);
					}
				}
			});
		}
	}
}

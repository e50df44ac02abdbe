using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Tests.Persistence;
using Xunit;

namespace SelleZo.Tests
{
	public class DeploymentTests
	{
		static readonly TestUser Designer = new TestUser { UserId = 7, UserName = "designer", DisplayName = "Designer", IsAdministrator = true, IsDeveloper = true };

		/// <summary>
		/// The system tables of the test's database: the extra-objects table, where a workflow's
		/// external files are listed; the test's workflows have none, so it reads empty.
		/// </summary>
		public sealed class SystemTables : IDbSystemDataSourceProvider
		{
			sealed class ExtraObjectsTable : DbPredefinedDataSourceDefinition
			{
				public ExtraObjectsTable()
					: base(new[] { "Context", "IWfId", "IActId" }, new Guid(DbSystemTableDataSourceDefinition.TableExtraObjects), false, false)
				{
				}

				public override IDataSourceExecutor GetExecutor()
				{
					return (IDataSourceExecutor)new EmptyTable().GetTransparentProxy();
				}
			}

			sealed class EmptyTable : RealProxy
			{
				public EmptyTable() : base(typeof(IDbTableDataSourceExecutor)) { }

				public override IMessage Invoke(IMessage msg)
				{
					var call = (IMethodCallMessage)msg;
					var method = (MethodInfo)call.MethodBase;
					object value = method.ReturnType == typeof(int) ? (object)0 : method.ReturnType == typeof(DataTable) ? new DataTable() : null;
					return new ReturnMessage(value, call.Args, call.Args.Length, call.LogicalCallContext, call);
				}
			}

			public void Initialize(NameValueCollection config)
			{
			}

			public IEnumerable<DbPredefinedDataSourceDefinition> GetSystemTablesDataSources()
			{
				return new DbPredefinedDataSourceDefinition[] { new ExtraObjectsTable() };
			}

			public IEnumerable<DbPredefinedDataSourceDefinition> GetSystemTablesDataSources(Assembly assembly)
			{
				return GetSystemTablesDataSources();
			}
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
			public void RegisterDataModel(Assembly assembly) { throw new NotSupportedException(); }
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
			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EmptyActivity), typeof(EndEventActivity));

			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowExecutionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Security.AccessControl.AccessControlService, SelleZo.Sequence\" />"
				+ "<add type=\"" + typeof(NoDataModels).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.Deployment.DeploymentService, SelleZo.Sequence.Deployment\" />"
				+ "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"" + typeof(MemoryExecutionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(SystemTables).AssemblyQualifiedName + "\" />"
				+ "</persistence>"
				+ "</sequence.engine>");
		}

		static SecurityContext SignIn()
		{
			return SecurityManager.Impersonate(new AuthenticatedUser(Designer, Designer, null), true);
		}

		/// <summary>
		/// A workflow (Start, Review, End) in its own space, stored through the design service.
		/// </summary>
		static Workflow AddWorkflow(IWorkflowEngine engine)
		{
			var space = new WorkflowSpace { Name = "Deployed" };
			space.Authorization.AuthorizationMode = WorkflowSpaceAuthorizationMode.RoleBased;
			Workflow workflow = TestWorkflows.Flow("Leave request", new EmptyActivity { Name = "Review" });
			var design = engine.GetServiceWithCheck<IWorkflowDesignService>();
			design.AddWorkflowSpace(space);
			using (WorkflowEditContext context = design.RequestEditContext(design.GetWorkflowSpace(space.Id)))
			{
				((WorkflowSpace)context.RootWorkflowElement).Workflows.Add(workflow);
				context.SubmitChanges();
			}
			return engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
		}

		static string Export(IWorkflowEngine engine, Guid workflowId, string folder)
		{
			var deployment = engine.GetServiceWithCheck<IDeploymentService>();
			string packagePath = Path.Combine(folder, "workflow.pkg");
			DeploymentDefinition definition = deployment.CreateExportDefinitions(packagePath, folder, workflowId);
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
					Assert.False(engine.GetServiceWithCheck<IWorkflowDefinitionService>().TryGetWorkflow(workflow.Id, out gone));

					// The package is read back as the service reads it for an import; of the import's
					// steps only the workflow elements one runs here: the others (database objects,
					// system tables) open the SQL Server system database, which the tests lack.
					var deployment = engine.GetServiceWithCheck<IDeploymentService>();
					string objects = deployment.GetObjectsListFromPackage(packagePath, ImportType.Import);
					var definition = (ImportDefinitions)deployment.CreateImportDefinitions(objects, packagePath, folder, ImportType.Import);
					var service = (DeploymentService)deployment;
					using (DeploymentPackage package = service.GetDeploymentPackage(definition))
					{
						new SelleZo.Sequence.Deployment.DeploymentManagers.WorkflowElementsDeploymentManager(service) { Definition = definition }.Import(package, definition);
					}

					Workflow imported = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
					Assert.Equal("Leave request", imported.Name);
					Assert.Equal(new[] { "Start", "Review", "End" }, imported.Activities.Select(a => a.Name));
					Assert.Equal(workflow.Activities.Select(a => a.Id), imported.Activities.Select(a => a.Id));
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
						PackagePart part = package.GetParts().Single(p => p.Uri.OriginalString.EndsWith("WorkflowElements.xml", StringComparison.OrdinalIgnoreCase));
						package.DeletePart(part.Uri);
					}

					var deployment = engine.GetServiceWithCheck<IDeploymentService>();
					var ex = Assert.Throws<DeploymentException>(() => deployment.CreateImportDefinitions(string.Empty, packagePath, folder, ImportType.Import));
					Assert.Equal("Deployment definitions file not found.", ex.Message);
				}
			});
		}
	}
}

/*
 * Starts workflow engines on in-memory persistence to check that services already in the build
 * start and behave. The consumer proxy factory providers refuse an unknown consumer, the entity
 * model workspace starts beside services that register models, and the hot operations runtime
 * reads its text through the engine's resource managers. Each test owns a WorkflowRuntime and
 * shuts it down in a finally block, so a failed assertion leaves no engine running. The resource
 * test starts its engine in a separate application domain and passes the result back as domain
 * data.
 */
using System;
using System.IO;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.HotOperations;
using SelleZo.Sequence.Runtime;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// Faults found in parts already in the build: resources embedded under the name their
	/// ResourceManager reads (079, 074); the entity model workspace starting (041); the engine
	/// serving the core's resource managers (010).
	/// </summary>
	public class FixupsTests
	{
		/// <summary>
		/// Wraps the given services XML in a sequence.engine section. Its persistence uses the
		/// memory provider plus the in-memory definition and system data source providers, so no
		/// database is needed.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime, string services)
		{
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine><services>" + services + "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence></sequence.engine>");
		}

		[Fact]
		public void ConsumerProvidersRefuseAnUnknownConsumerWithTheirOwnMessages()
		{
			var runtime = new WorkflowRuntime();
			// The providers attribute maps each key to a factory provider type as
			// semicolon-separated name=type pairs. CreateFactory is called below with those keys.
			IWorkflowEngine engine = Run(runtime, "<add type=\"SelleZo.Sequence.Dynamic.DynamicProxyRuntimeService, SelleZo.Sequence\" providers=\""
				+ "WebServiceConsumerProvider=SelleZo.Sequence.Web.Services.WebServiceConsumerProxyFactoryProvider, SelleZo.Sequence.Web.Services;"
				+ "SAPConsumerFactoryProvider=SelleZo.Sequence.SAPConnector.SAPConsumerProxyFactoryProvider, SelleZo.Sequence.SAPConnector\" />");
			try
			{
				var proxies = engine.GetService<IDynamicProxyRuntime>();
				// No WorkflowDefinitionService is registered in this engine. Each provider's
				// refusal is therefore checked by the text of its exception, whatever the
				// exception's type.
				Assert.Contains("WorkflowDefinitionService is required", Assert.ThrowsAny<Exception>(() => proxies.CreateFactory("WebServiceConsumerProvider", "Nobody")).Message);
				Assert.Contains("WorkflowDefinitionService is required", Assert.ThrowsAny<Exception>(() => proxies.CreateFactory("SAPConsumerFactoryProvider", "Nobody")).Message);
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		[Fact]
		public void EntityModelWorkspaceStartsWithTheServicesThatRegisterTheirModels()
		{
			var runtime = new WorkflowRuntime();
			// The definition service and the consumer definition service are registered beside the
			// workspace service. The test requires the engine to start with all three and to serve
			// IEntityDataModelService.
			IWorkflowEngine engine = Run(runtime, "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Data.EntityModelWorkspaceService, SelleZo.Sequence.Extensions\" />"
				+ "<add type=\"SelleZo.Sequence.AzureServiceBus.AzureServiceBusConsumerDefinitionService, SelleZo.Sequence.AzureServiceBus\" />");
			try
			{
				Assert.True(engine.IsStarted);
				Assert.NotNull(engine.GetService<IEntityDataModelService>());
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		/// <summary>
		/// The hot operations runtime starts on the resource managers the engine serves: the ResX
		/// files under the process configuration's sequence.engine/resources section, in an
		/// application domain of its own (System.Web, used by other tests, takes over Mono's
		/// ConfigurationManager in theirs).
		/// </summary>
		[Fact]
		public void HotOperationsRuntimeReadsItsTextsThroughTheEnginesResourceManagers()
		{
			// A uniquely named temporary folder holds the ResX tree. HotOperations.resx is placed
			// under Sequence/HotOperations beneath it, where the engine's resource managers look
			// for it.
			string resx = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(resx, "Sequence", "HotOperations"));
			File.WriteAllText(Path.Combine(resx, "Sequence", "HotOperations", "HotOperations.resx"), "<root>"
				+ "<resheader name=\"resmimetype\"><value>text/microsoft-resx</value></resheader>"
				+ "<resheader name=\"reader\"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>"
				+ "<resheader name=\"writer\"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>"
				+ "<data name=\"Title\"><value>Hot operations</value></data></root>");
			// The configuration adds the resources section with resXFilesLocation pointing at that
			// folder. It registers the test's solution store and the hot operation runtime, and
			// gives persistence only the in-memory hot operation provider.
			string path = TestEngines.WriteConfiguration(TestEngines.ServicesSection + TestEngines.PersistenceSection
				+ "<section name=\"resources\" type=\"SelleZo.Sequence.Configuration.ResourcesConfigurationSection, SelleZo.Sequence\" />",
				"<sequence.engine><resources resXFilesLocation=\"" + resx + "\" /><services>"
				+ "<add type=\"" + typeof(HotOperationsTests.SolutionStore).AssemblyQualifiedName + "\" />"
				+ "<add type=\"SelleZo.Sequence.HotOperations.HotOperationRuntime, SelleZo.Sequence.HotOperations\" />"
				+ "</services><persistence><database connectionString=\"none\" /><providers>"
				+ "<add type=\"" + typeof(SystemDatabase.MemoryHotOperationDataProvider).AssemblyQualifiedName + "\" />"
				+ "</providers></persistence></sequence.engine>");
			// The new domain shares the test's base directory, so it loads the same assemblies,
			// but it reads its configuration from the file just written.
			var domain = AppDomain.CreateDomain("resources", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = path });
			try
			{
				domain.DoCallBack(ReadTheHotOperationsTitle);
				// Only the string crosses back, stored by the callback under the title key.
				Assert.Equal("Hot operations", domain.GetData("title"));
			}
			finally
			{
				// The domain is unloaded first, so its engine has ended before the configuration
				// file and the ResX folder are deleted.
				AppDomain.Unload(domain);
				File.Delete(path);
				Directory.Delete(resx, true);
			}
		}

		/// <summary>
		/// Runs inside the created domain. It starts an engine from that domain's own configuration
		/// file, stores the Title string the hot operation runtime's resource manager returns as
		/// domain data, and always shuts the engine down.
		/// </summary>
		static void ReadTheHotOperationsTitle()
		{
			var runtime = new WorkflowRuntime();
			var setup = TestEngines.Setup(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
			try
			{
				AppDomain.CurrentDomain.SetData("title", runtime.Run(setup).GetServiceWithCheck<IHotOperationRuntime>().ResourceManager.GetString("Title"));
			}
			finally
			{
				runtime.Shutdown();
			}
		}
	}
}

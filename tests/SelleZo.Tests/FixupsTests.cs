using System;
using System.IO;
using SelleZo.Sequence;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Runtime;
using SelleZo.Tests.Persistence;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// Faults found in parts already in the build: resources embedded under the name their
	/// ResourceManager reads (079, 074).
	/// </summary>
	public class FixupsTests
	{
		static IWorkflowEngine Run(WorkflowRuntime runtime, string services)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"sequence.engine\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineConfigurationSectionGroup, SelleZo.Sequence\">"
				+ "<section name=\"services\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineServiceConfigurationSection, SelleZo.Sequence\" />"
				+ "<section name=\"persistence\" type=\"SelleZo.Sequence.Configuration.WorkflowEnginePersistenceConfigurationSection, SelleZo.Sequence\" />"
				+ "</sectionGroup></configSections><sequence.engine><services>" + services + "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence></sequence.engine></configuration>");

			var setup = (WorkflowEngineSetup)Activator.CreateInstance(typeof(WorkflowEngineSetup), true);
			setup.EngineType = typeof(WorkflowEngine);
			setup.ConfigurationFile = path;
			return runtime.Run(setup);
		}

		[Fact]
		public void ConsumerProvidersRefuseAnUnknownConsumerWithTheirOwnMessages()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = Run(runtime, "<add type=\"SelleZo.Sequence.Dynamic.DynamicProxyRuntimeService, SelleZo.Sequence\" providers=\""
				+ "WebServiceConsumerProvider=SelleZo.Sequence.Web.Services.WebServiceConsumerProxyFactoryProvider, SelleZo.Sequence.Web.Services;"
				+ "SAPConsumerFactoryProvider=SelleZo.Sequence.SAPConnector.SAPConsumerProxyFactoryProvider, SelleZo.Sequence.SAPConnector\" />");
			try
			{
				var proxies = engine.GetService<IDynamicProxyRuntime>();
				Assert.Contains("WorkflowDefinitionService is required", Assert.ThrowsAny<Exception>(() => proxies.CreateFactory("WebServiceConsumerProvider", "Nobody")).Message);
				Assert.Contains("WorkflowDefinitionService is required", Assert.ThrowsAny<Exception>(() => proxies.CreateFactory("SAPConsumerFactoryProvider", "Nobody")).Message);
			}
			finally
			{
				runtime.Shutdown();
			}
		}
	}
}

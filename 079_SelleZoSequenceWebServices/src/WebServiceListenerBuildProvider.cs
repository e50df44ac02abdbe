namespace SelleZo.Sequence.Web.Services
{
	using System;
	using System.CodeDom.Compiler;
	using System.Linq;
	using System.Web.Compilation;
	using SelleZo.Sequence.Dynamic;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Web.Services.Utility;

	/// <summary>
	/// The build provider of the listeners' ".sqasmx" paths (registered for the extension in a site's
	/// compilation/buildProviders): compiles nothing and reads no file, but gives the stub type of the
	/// listener in scope (set by <see cref="WebServiceListenerHttpHandlerFactory"/>) as the engine's
	/// dynamic proxy runtime builds it (provider WebServiceListenerProvider), so the listener step and
	/// the HTTP call share one type.
	/// </summary>
	[BuildProviderAppliesTo(BuildProviderAppliesTo.Web)]
	public sealed class WebServiceListenerBuildProvider : BuildProvider
	{
		private Type type;

		public override void GenerateCode(AssemblyBuilder assemblyBuilder)
		{
			var definition = WebReferenceDefinitionScope.Current as WebServiceListenerDefinition;
			if (definition == null)
			{
				throw WsThrowUtil.WebServiceListenerDefinitionScopeIsRequired();
			}

			IDynamicProxyFactory factory = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IDynamicProxyRuntime>()
				.CreateFactory(WebServiceListenerProxyFactoryProvider.ProviderName, definition.Name);
			this.type = factory.Reflector.GetProxyTypes().Single();
		}

		public override Type GetGeneratedType(CompilerResults results)
		{
			return this.type;
		}
	}
}

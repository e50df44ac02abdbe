using System;
using System.Collections.Generic;
using System.Reflection;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Externals
{
	/// <summary>
	/// The dynamic proxy provider of the external service consumer activity
	/// ("ExternalServiceConsumerProvider"): a factory per external assembly, over the assembly
	/// loaded from its stored bytes; its proxy types are the assembly's public classes that can be
	/// created.
	/// </summary>
	public class ExternalServiceProxyFactoryProvider : DynamicProxyFactoryProvider
	{
		private readonly Dictionary<string, ExternalServiceProxyFactory> definitionFactories = new Dictionary<string, ExternalServiceProxyFactory>(StringComparer.Ordinal);

		/// <summary>
		/// The factory of a definition as it is (also one not saved yet), one per version of the
		/// assembly.
		/// </summary>
		public IDynamicProxyFactory CreateFactory(ExternalAssemblyDefinition definition)
		{
			Guard.ArgumentNotNull("definition", definition);
			lock (definitionFactories)
			{
				ExternalServiceProxyFactory factory;
				if (!definitionFactories.TryGetValue(definition.HashString, out factory))
				{
					factory = CreateDefinitionFactory(definition);
					factory.SetProvider(this);
					definitionFactories.Add(definition.HashString, factory);
				}
				return factory;
			}
		}

		protected override object GetFactoryState(string factoryName)
		{
			var definition = ExternalAssemblyDefinition.GetExternalService(Runtime, factoryName);
			if (definition == null)
				throw new InvalidOperationException(string.Format("The external assembly '{0}' does not exist.", factoryName));
			return definition;
		}

		protected override string GetFactoryHash(string factoryName, object state)
		{
			return factoryName + "|" + ((ExternalAssemblyDefinition)state).HashString;
		}

		protected override DynamicProxyFactory CreateFactory(string factoryName, DynamicProxyFactoryBuildResult result, object state)
		{
			return CreateDefinitionFactory((ExternalAssemblyDefinition)state);
		}

		private static ExternalServiceProxyFactory CreateDefinitionFactory(ExternalAssemblyDefinition definition)
		{
			if (definition.AssemblyData == null)
				throw new InvalidOperationException(string.Format("The external assembly '{0}' has no file.", definition.Name));
			return new ExternalServiceProxyFactory(new DynamicProxyTypeResolver(Assembly.Load(definition.AssemblyData)));
		}
	}

	/// <summary>
	/// Creates the dynamic proxies of an external assembly's classes.
	/// </summary>
	public sealed class ExternalServiceProxyFactory : DynamicProxyFactory
	{
		public ExternalServiceProxyFactory(DynamicProxyTypeResolver typeResolver)
			: base(new ExternalServiceProxyReflector(typeResolver))
		{
		}

		protected override DynamicProxy CreateProxy(Type proxyType)
		{
			var settings = new DynamicProxySettings();
			settings.SupportsImpersonation = true;
			settings.ShouldReleaseInstance = true;
			return new DynamicProxy(proxyType, this, settings);
		}

		private sealed class ExternalServiceProxyReflector : DynamicProxyReflector
		{
			public ExternalServiceProxyReflector(IDynamicProxyTypeResolver typeResolver)
				: base(typeResolver)
			{
			}

			/// <summary>
			/// A public class that is not abstract and has a public parameterless constructor.
			/// </summary>
			protected override bool IsProxyType(Type type)
			{
				return type.IsClass && !type.IsAbstract && type.IsPublic && type.GetConstructor(Type.EmptyTypes) != null;
			}
		}
	}
}

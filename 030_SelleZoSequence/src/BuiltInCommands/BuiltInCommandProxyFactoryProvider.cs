using System;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.BuiltInCommands
{
	/// <summary>
	/// The dynamic proxy provider the built-in command activity calls through
	/// ("BuiltInCommandConsumerProvider"). It has one default factory: its proxy types are the
	/// <see cref="BuiltInCommandServiceAttribute"/> classes of this assembly and of the loaded
	/// assemblies that reference it, named by their assembly-qualified names as the command
	/// definitions give them, and its proxy methods are their <see cref="BuiltInCommandOperationAttribute"/>
	/// methods. A host registers it with the dynamic proxy runtime:
	/// <code>providers="BuiltInCommandConsumerProvider=SelleZo.Sequence.BuiltInCommands.BuiltInCommandProxyFactoryProvider, SelleZo.Sequence.BuiltInCommands"</code>
	/// </summary>
	public sealed class BuiltInCommandProxyFactoryProvider : DynamicProxyFactoryProvider
	{
		public IDynamicProxyFactory CreateDefaultFactory()
		{
			return CreateFactory(null);
		}

		protected override string GetFactoryHash(string factoryName, object state)
		{
			return string.Empty;
		}

		protected override DynamicProxyFactory CreateFactory(string factoryName, DynamicProxyFactoryBuildResult result, object state)
		{
			return new BuiltInCommandProxyFactory();
		}

		sealed class BuiltInCommandProxyFactory : DynamicProxyFactory
		{
			internal BuiltInCommandProxyFactory()
				: base(new BuiltInCommandProxyReflector(new BuiltInCommandTypeResolver()))
			{
			}

			protected override DynamicProxy CreateProxy(Type proxyType)
			{
				var settings = new DynamicProxySettings();
				settings.SupportsFormatting = true;
				settings.ShouldReleaseInstance = true;

				var proxy = new DynamicProxy(proxyType, this, settings);
				proxy.Behaviors.Add(new XmlDynamicMethodFormatBehavior(proxyType));
				return proxy;
			}
		}

		sealed class BuiltInCommandProxyReflector : DynamicProxyReflector
		{
			internal BuiltInCommandProxyReflector(IDynamicProxyTypeResolver typeResolver)
				: base(typeResolver)
			{
			}

			protected override bool IsProxyType(Type type)
			{
				return type.IsDefined(typeof(BuiltInCommandServiceAttribute), false);
			}

			protected override bool IsProxyMethod(MethodInfo method)
			{
				return method.IsDefined(typeof(BuiltInCommandOperationAttribute), true);
			}
		}

		/// <summary>
		/// The command classes are named by assembly-qualified name, as <see cref="BuiltInCommandDefinition.ServiceName"/> gives them.
		/// </summary>
		sealed class BuiltInCommandTypeResolver : DynamicProxyTypeResolver
		{
			internal BuiltInCommandTypeResolver()
				: base(CommandAssemblies())
			{
			}

			public override string ResolveTypeName(Type type)
			{
				return type.AssemblyQualifiedName;
			}

			protected override bool IsPublicType(Type type)
			{
				return type.IsPublic && type.IsDefined(typeof(BuiltInCommandServiceAttribute), false);
			}

			static Assembly[] CommandAssemblies()
			{
				Assembly self = typeof(BuiltInCommandServiceAttribute).Assembly;
				string selfName = self.GetName().Name;
				return AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a == self || (!a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == selfName)))
					.ToArray();
			}
		}
	}
}

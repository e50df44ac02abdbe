/*
 * Supplies design-time dashboard bindings. It finds the component type registered through
 * ComponentControllerHelper for IDesigntimeDashboardBinding and caches one factory per dashboard
 * runtime type in a static dictionary. CreateBinding looks up or builds that factory and then
 * passes the descriptor to it. A registered type that is itself a factory is instantiated
 * directly. Any other type is wrapped in CompiledDashboardBindingFactory, which compiles a
 * delegate that calls a one-argument constructor with the descriptor. The cache key is only the
 * dashboard type, so the descriptor type seen on the first call for that dashboard type is the one
 * compiled into the delegate.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	internal sealed class DesigntimeDashboardBindingFactory : IDashboardBindingFactory
	{
		internal static DesigntimeDashboardBindingFactory Instance { get; } = new DesigntimeDashboardBindingFactory();

		/// <summary>
		/// Shared by all callers and never cleared, so each dashboard type's factory is resolved
		/// once per process.
		/// </summary>
		private static ConcurrentDictionary<Type, IDashboardBindingFactory> factoryCache = new ConcurrentDictionary<Type, IDashboardBindingFactory>();

		private DesigntimeDashboardBindingFactory()
		{
		}

		private IDashboardBindingFactory CreateFactory(Type DashboardType, Type descriptorType)
		{
			Type type = ComponentControllerHelper.GetComponentType<IDesigntimeDashboardBinding>(DashboardType);
			if (type == null)
			{
				// No component type is registered for this dashboard type. The exception
				// propagates out of GetOrAdd, nothing is cached, and the next call for that type
				// tries again.
				throw new InvalidOperationException();
			}

			if (typeof(IDashboardBindingFactory).IsAssignableFrom(type))
			{
				return (IDashboardBindingFactory)Activator.CreateInstance(type, true);
			}

			if (typeof(IDashboardBinding).IsAssignableFrom(type))
			{
				return new CompiledDashboardBindingFactory(type, descriptorType);
			}

			return new CompiledDashboardBindingFactory(type, descriptorType);
		}

		IDashboardBinding IDashboardBindingFactory.CreateBinding(DashboardDescriptor DashboardDescriptor)
		{
			Type DashboardType = DashboardDescriptor.Dashboard.GetType();
			return factoryCache.GetOrAdd(DashboardType, _ => CreateFactory(DashboardType, DashboardDescriptor.GetType())).CreateBinding(DashboardDescriptor);
		}

		private class CompiledDashboardBindingFactory : IDashboardBindingFactory
		{
			private Func<DashboardDescriptor, IDashboardBinding> func;

			public CompiledDashboardBindingFactory(Type bindingType, Type descriptorType)
			{
				ConstructorInfo constructorInfo = GetApplicableConstructor(bindingType, descriptorType);
				ParameterExpression parameterExpression = Expression.Parameter(typeof(object), "");

				// The lambda takes object and casts it to the descriptor type captured at build
				// time. A constructor declared with a derived descriptor parameter therefore gets
				// a correctly typed argument, while a descriptor of an unrelated type fails this
				// cast when the delegate runs.
				Expression convertExpression = Expression.Convert(parameterExpression, descriptorType);
				Expression newExpression = Expression.New(constructorInfo, convertExpression);
				this.func = Expression.Lambda<Func<DashboardDescriptor, IDashboardBinding>>(newExpression, new ParameterExpression[] { parameterExpression }).Compile();
			}

			public IDashboardBinding CreateBinding(DashboardDescriptor descriptor)
			{
				return this.func(descriptor);
			}

			private static ConstructorInfo GetApplicableConstructor(Type bindingType, Type descriptorType)
			{
				foreach (ConstructorInfo constructorInfo in bindingType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ParameterInfo[] parameters = constructorInfo.GetParameters();
					if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(descriptorType))
						return constructorInfo;
				}

				return bindingType
					.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			}
		}
	}
}

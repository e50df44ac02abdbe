/*
 * Creates design-time visual bindings keyed by the runtime type of the descriptor's Visual, with
 * one factory per visual type held in a static cache. The factory is found through the component
 * type registered for IDesigntimeVisualBinding. A type implementing IVisualBindingFactory is
 * instantiated directly. Anything else gets a delegate, compiled once, that passes the descriptor
 * to the binding type's one-argument constructor. Visual is dereferenced without a null check, so
 * it must be set before CreateBinding is called.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	internal sealed class DesigntimeVisualBindingFactory : IVisualBindingFactory
	{
		internal static DesigntimeVisualBindingFactory Instance { get; } = new DesigntimeVisualBindingFactory();

		private static ConcurrentDictionary<Type, IVisualBindingFactory> factoryCache = new ConcurrentDictionary<Type, IVisualBindingFactory>();

		private DesigntimeVisualBindingFactory()
		{
		}

		private IVisualBindingFactory CreateFactory(Type visualType, Type descriptorType)
		{
			Type type = ComponentControllerHelper.GetComponentType<IDesigntimeVisualBinding>(visualType);
			if (type == null)
			{
				// Thrown when no binding is registered for the visual type. GetOrAdd then stores
				// nothing, so the next call for that type tries again.
				throw new InvalidOperationException();
			}

			if (typeof(IVisualBindingFactory).IsAssignableFrom(type))
			{
				return (IVisualBindingFactory)Activator.CreateInstance(type, true);
			}

			if (typeof(IVisualBinding).IsAssignableFrom(type))
			{
				return new CompiledParameterBindingFactory(type, descriptorType);
			}

			return new CompiledParameterBindingFactory(type, descriptorType);
		}

		IVisualBinding IVisualBindingFactory.CreateBinding(VisualDescriptor visualDescriptor)
		{
			Type visualType = visualDescriptor.Visual.GetType();
			return factoryCache.GetOrAdd(visualType, _ => CreateFactory(visualType, visualDescriptor.GetType())).CreateBinding(visualDescriptor);
		}

		private class CompiledParameterBindingFactory : IVisualBindingFactory
		{
			private Func<VisualDescriptor, IVisualBinding> func;

			public CompiledParameterBindingFactory(Type bindingType, Type descriptorType)
			{
				ConstructorInfo constructorInfo = GetApplicableConstructor(bindingType, descriptorType);
				ParameterExpression parameterExpression = Expression.Parameter(typeof(object), "");

				Expression convertExpression = Expression.Convert(parameterExpression, descriptorType);
				Expression newExpression = Expression.New(constructorInfo, convertExpression);
				this.func = Expression.Lambda<Func<VisualDescriptor, IVisualBinding>>(newExpression, new ParameterExpression[] { parameterExpression }).Compile();
			}

			public IVisualBinding CreateBinding(VisualDescriptor descriptor)
			{
				return this.func(descriptor);
			}

			private static ConstructorInfo GetApplicableConstructor(Type bindingType, Type descriptorType)
			{
				// Scans all instance constructors, public and non-public, and takes the first one
				// enumerated whose single parameter accepts the descriptor type. A constructor
				// taking VisualDescriptor, or a base of it, therefore matches any descriptor.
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

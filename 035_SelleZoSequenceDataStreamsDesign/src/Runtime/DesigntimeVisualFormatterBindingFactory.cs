/*
 * Creates design-time formatter bindings for visuals, choosing the factory by the runtime type of
 * Visual.Formatter and caching one factory per formatter type in a static dictionary. The
 * component type registered for IDesigntimeVisualFormatterBinding decides the path. A type
 * implementing IVisualFormatterBindingFactory is created directly, and any other type is wrapped
 * in CompiledParameterBindingFactory, which compiles a constructor call taking the descriptor. A
 * visual without a formatter gets a null binding. Bindings such as
 * DesigntimeGridVisualFormatterBinding, whose constructor takes a VisualDescriptor, fit the
 * compiled path.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	internal sealed class DesigntimeVisualFormatterBindingFactory : IVisualFormatterBindingFactory
	{
		internal static DesigntimeVisualFormatterBindingFactory Instance { get; } = new DesigntimeVisualFormatterBindingFactory();

		private static ConcurrentDictionary<Type, IVisualFormatterBindingFactory> factoryCache = new ConcurrentDictionary<Type, IVisualFormatterBindingFactory>();

		private DesigntimeVisualFormatterBindingFactory()
		{
		}

		private static IVisualFormatterBindingFactory CreateFactory(Type formatterType, Type descriptorType)
		{
			Type type = ComponentControllerHelper.GetComponentType<IDesigntimeVisualFormatterBinding>(formatterType);
			if (type == null)
			{
				throw new InvalidOperationException();
			}

			if (typeof(IVisualFormatterBindingFactory).IsAssignableFrom(type))
			{
				// Activator is allowed to use a non-public parameterless constructor, so a
				// registered factory type may keep its constructor private.
				return (IVisualFormatterBindingFactory)Activator.CreateInstance(type, true);
			}

			if (typeof(IVisualFormatterBinding).IsAssignableFrom(type))
			{
				return new CompiledParameterBindingFactory(type, descriptorType);
			}

			return new CompiledParameterBindingFactory(type, descriptorType);
		}

		IVisualFormatterBinding IVisualFormatterBindingFactory.CreateBinding(VisualDescriptor visualDescriptor)
		{
			// Returning null when no formatter is set lets visuals without formatting pass through
			// without a registered binding.
			if (visualDescriptor.Visual.Formatter != null)
			{
				Type formatterType = visualDescriptor.Visual.Formatter.GetType();
				return factoryCache.GetOrAdd(formatterType, _ => CreateFactory(formatterType, visualDescriptor.GetType()))
					.CreateBinding(visualDescriptor);
			}

			return null;
		}

		private class CompiledParameterBindingFactory : IVisualFormatterBindingFactory
		{
			private Func<VisualDescriptor, IVisualFormatterBinding> func;

			public CompiledParameterBindingFactory(Type bindingType, Type descriptorType)
			{
				ConstructorInfo constructorInfo = GetApplicableConstructor(bindingType, descriptorType);
				ParameterExpression parameterExpression = Expression.Parameter(typeof(object), "");

				// The argument is cast to the descriptor type seen when this factory was first
				// built. Later descriptors for the same formatter type must be of that type or
				// derived from it.
				Expression convertExpression = Expression.Convert(parameterExpression, descriptorType);
				Expression newExpression = Expression.New(constructorInfo, convertExpression);
				this.func = Expression.Lambda<Func<VisualDescriptor, IVisualFormatterBinding>>(newExpression, new ParameterExpression[] { parameterExpression }).Compile();
			}

			public IVisualFormatterBinding CreateBinding(VisualDescriptor descriptor)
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

/*
 * Resolves the design-time translator binding for a visual by the runtime type of its Translator,
 * caching one factory per translator type in a static dictionary. The factory comes from the
 * component type registered for IDesigntimeTranslatorBinding. A registered factory type is created
 * with its non-public constructor allowed. Any other type is wrapped in
 * CompiledTranslatorBindingFactory, whose compiled delegate calls a one-argument constructor with
 * the descriptor. A visual with no translator yields null instead of a binding.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	internal sealed class DesigntimeTranslatorBindingFactory : ITranslatorBindingFactory
	{
		internal static DesigntimeTranslatorBindingFactory Instance { get; } = new DesigntimeTranslatorBindingFactory();

		private static ConcurrentDictionary<Type, ITranslatorBindingFactory> factoryCache = new ConcurrentDictionary<Type, ITranslatorBindingFactory>();

		private DesigntimeTranslatorBindingFactory()
		{
		}

		private static ITranslatorBindingFactory CreateFactory(Type visualType, Type descriptorType)
		{
			Type type = ComponentControllerHelper.GetComponentType<IDesigntimeTranslatorBinding>(visualType);
			if (type == null)
			{
				throw new InvalidOperationException();
			}

			if (typeof(ITranslatorBindingFactory).IsAssignableFrom(type))
			{
				return (ITranslatorBindingFactory)Activator.CreateInstance(type, true);
			}

			if (typeof(IDesigntimeTranslatorBinding).IsAssignableFrom(type))
			{
				return new CompiledTranslatorBindingFactory(type, descriptorType);
			}

			return new CompiledTranslatorBindingFactory(type, descriptorType);
		}

		ITranslatorBinding ITranslatorBindingFactory.CreateBinding(VisualDescriptor visualDescriptor)
		{
			// Without a translator there is nothing to bind, so callers must accept a null
			// binding.
			if (visualDescriptor.Visual.Translator != null)
			{
				Type visualType = visualDescriptor.Visual.Translator.GetType();
				// Under concurrent first calls, GetOrAdd may run CreateFactory more than once but
				// keeps a single result. The descriptor type captured here is compiled into the
				// cached delegate and used for every later visual with this translator type.
				return factoryCache.GetOrAdd(visualType, _ => CreateFactory(visualType, visualDescriptor.GetType()))
					.CreateBinding(visualDescriptor);
			}

			return null;
		}

		private class CompiledTranslatorBindingFactory : ITranslatorBindingFactory
		{
			/// <summary>
			/// The delegate is typed to return IDesigntimeTranslatorBinding, so the constructed
			/// binding type must implement that interface for the lambda to compile.
			/// </summary>
			private Func<VisualDescriptor, IDesigntimeTranslatorBinding> func;

			public CompiledTranslatorBindingFactory(Type bindingType, Type descriptorType)
			{
				ConstructorInfo constructorInfo = GetApplicableConstructor(bindingType, descriptorType);
				ParameterExpression parameterExpression = Expression.Parameter(typeof(object), "");

				Expression convertExpression = Expression.Convert(parameterExpression, descriptorType);
				Expression newExpression = Expression.New(constructorInfo, convertExpression);
				this.func = Expression.Lambda<Func<VisualDescriptor, IDesigntimeTranslatorBinding>>(newExpression, new ParameterExpression[] { parameterExpression }).Compile();
			}

			public ITranslatorBinding CreateBinding(VisualDescriptor descriptor)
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

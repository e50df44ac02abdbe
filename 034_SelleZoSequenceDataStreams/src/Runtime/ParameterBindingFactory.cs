/*
 * Maps each parameter's runtime type to a cached IParameterBindingFactory and uses it to produce
 * that parameter's binding. The binding type resolved for a parameter type may itself be a
 * factory, which is created once. It may instead be a plain IParameterBinding, in which case a
 * compiled constructor delegate yields a new instance per call.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
	using System;
	using System.Reflection;
	using System.Linq.Expressions;
	using System.Collections.Concurrent;
	using Utility;

	internal sealed class ParameterBindingFactory
	{
		private static ConcurrentDictionary<Type, IParameterBindingFactory?> factoryCache = new ConcurrentDictionary<Type, IParameterBindingFactory?>();

		internal static IParameterBinding CreateBinding(ParameterDescriptor descriptor)
		{
			// GetOrAdd may run CreateFactory more than once under contention but keeps one result;
			// a thrown exception adds nothing, so resolution is tried again next time.
			var factory = factoryCache.GetOrAdd(descriptor.Parameter.GetType(), CreateFactory);
			return factory.CreateBinding(descriptor);
		}

		private static IParameterBindingFactory? CreateFactory(Type parameterType)
		{
			var bindingType = ComponentControllerHelper.GetComponentType<IParameterBinding>(parameterType);
			if (bindingType == null)
            {
				throw ThrowUtil.ParameterBindingTypeCannotBeResolved(parameterType);
			}
			// Checked before IParameterBinding, so a type implementing both is used as a factory.
			if (typeof(IParameterBindingFactory).IsAssignableFrom(bindingType))
            {
				return (IParameterBindingFactory)Activator.CreateInstance(bindingType, true)!;
            }
						
			if (typeof(IParameterBinding).IsAssignableFrom(bindingType))
            {
				return new CompiledParameterBindingFactory(bindingType);
			}

			throw ThrowUtil.TypeMustImplementParameterBindingType(bindingType);
		}

		private class CompiledParameterBindingFactory : IParameterBindingFactory
		{
			private Func<IParameterBinding?> func;

			internal CompiledParameterBindingFactory(Type type)
			{
				func = Expression.Lambda<Func<IParameterBinding?>>(Expression.New(GetParameterlessConstructor(type))).Compile();
			}

			public IParameterBinding? CreateBinding(ParameterDescriptor descriptor)
			{
				return func();
			}

			private static ConstructorInfo GetParameterlessConstructor(Type type)
			{
				// The first constructor with no parameters wins, whether public or not.
				foreach (var constructor in type.GetConstructors(BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic))
				{
					if (constructor.GetParameters().Length == 0)
					{
						return constructor;
					}
				}
				throw ThrowUtil.TypeHasNoParameterlessConstructor(type);
			}
		}
	}
}

/*
 * Creates visual bindings for visual descriptors, caching one factory per runtime type of the
 * visual. The first request for a visual type resolves the binding type through its
 * ComponentControllerAttribute mapping. It then either instantiates that type as a factory or
 * compiles a call to its constructor. Later requests for the same type call the cached factory
 * directly. Visual is read without a null check, so every descriptor passed in must carry a
 * visual.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class VisualBindingFactory : IVisualBindingFactory
    {
        private VisualBindingFactory()
        {
        }

        internal static VisualBindingFactory Instance { get; } = new VisualBindingFactory();

        /// <summary>
        /// Shared by all callers. The descriptor type of the first call for a visual type is fixed
        /// into that type's compiled factory.
        /// </summary>
        private static ConcurrentDictionary<Type, IVisualBindingFactory> factoryCache = new ConcurrentDictionary<Type, IVisualBindingFactory>();

        IVisualBinding IVisualBindingFactory.CreateBinding(VisualDescriptor visualDescriptor)
        {
            Type visualType = visualDescriptor.Visual.GetType();

            return factoryCache
                .GetOrAdd(visualType, _ => CreateFactory(visualType, visualDescriptor.GetType()))
                .CreateBinding(visualDescriptor);
        }

        private IVisualBindingFactory CreateFactory(Type visualType, Type descriptorType)
        {
            Type bindingType = visualType.GetComponentType<IVisualBinding>();
            // A visual type with no attribute naming an IVisualBinding type cannot be bound. The
            // exception propagates out of GetOrAdd, so nothing is cached and the next call tries
            // again.
            if (bindingType == null)
            {
                throw new InvalidOperationException();
            }

            if (typeof(IVisualBindingFactory).IsAssignableFrom(bindingType))
            {
                // Non-public constructors are allowed, and the instance is cached and reused for
                // every descriptor of this visual type.
                return (IVisualBindingFactory)Activator.CreateInstance(bindingType, true);
            }

            System.Diagnostics.Debug.Assert(typeof(IVisualBinding).IsAssignableFrom(bindingType));

            // Create a fast dynamic method that creates an instance of the desired binding type.
            return new CompiledParameterBindingFactory(bindingType, descriptorType);
        }

        private class CompiledParameterBindingFactory : IVisualBindingFactory
        {
            private Func<VisualDescriptor, IVisualBinding> func;

            public CompiledParameterBindingFactory(Type bindingType, Type descriptorType)
            {
                ConstructorInfo compatibleConstructor = GetApplicableConstructor(bindingType, descriptorType);

                // Expression: create new {bindingType}(({descriptorType})descriptor)
                ParameterExpression param = Expression.Parameter(typeof(object));
                UnaryExpression convertParam = Expression.Convert(param, descriptorType);
                // A zero-parameter constructor means the fallback was taken and the descriptor is
                // ignored; otherwise the descriptor is passed after the cast.
                NewExpression expression = compatibleConstructor.GetParameters().Length == 0
                    ? Expression.New(compatibleConstructor)
                    : Expression.New(compatibleConstructor, convertParam);

                this.func = Expression.Lambda<Func<VisualDescriptor, IVisualBinding>>(expression, param).Compile();
            }

            public IVisualBinding CreateBinding(VisualDescriptor descriptor)
            {
                return func(descriptor);
            }

            private static ConstructorInfo GetApplicableConstructor(Type bindingType, Type descriptorType)
            {
                // Non-public constructors are included, so a binding class whose constructor is
                // private or internal still qualifies.
                var constructors = bindingType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                foreach (ConstructorInfo constructor in constructors)
                {
                    ParameterInfo[] parameterInfos = constructor.GetParameters();
                    if (parameterInfos.Length == 1 && parameterInfos[0].ParameterType.IsAssignableFrom(descriptorType))
                    {
                        return constructor;
                    }
                }

                return bindingType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
        }
    }
}

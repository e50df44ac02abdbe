/*
 * Turns a DashboardFilterDescriptor into an IDashboardFilterBinding, keeping one cached factory
 * per concrete filter type. On the first request for a filter type, ComponentControllerHelper
 * supplies the binding type. If that type itself implements IDashboardFilterBindingFactory, an
 * instance of it becomes the factory. Otherwise a compiled constructor call is built for it. Later
 * requests for the same filter type reuse the stored factory, so the reflection and compilation
 * cost is paid roughly once per type.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq.Expressions;
    using System.Reflection;

    internal sealed class DashboardFilterBindingFactory : IDashboardFilterBindingFactory
    {
        /// <summary>
        /// Single shared instance; the private constructor keeps callers from making others.
        /// </summary>
        internal static DashboardFilterBindingFactory Instance { get; } = new DashboardFilterBindingFactory();

        private class CompiledBindingExpressionFactory : IDashboardFilterBindingFactory
        {
            /// <summary>
            /// Compiled once per binding type and then invoked for every descriptor of that filter
            /// type.
            /// </summary>
            private Func<DashboardFilterDescriptor, IDashboardFilterBinding> func;

            public CompiledBindingExpressionFactory(Type bindingType, Type descriptorType)
            {
                ConstructorInfo ctor = GetApplicableConstructor(bindingType, descriptorType);
                ParameterExpression parameter = Expression.Parameter(typeof(object), "");
                Expression convertedParameter = Expression.Convert(parameter, descriptorType);
                // A parameterless constructor ignores the descriptor; otherwise the descriptor is
                // converted to descriptorType and passed in.
                NewExpression newExpression = ctor.GetParameters().Length == 0
                    ? Expression.New(ctor)
                    : Expression.New(ctor, convertedParameter);
                this.func = Expression.Lambda<Func<DashboardFilterDescriptor, IDashboardFilterBinding>>(newExpression, parameter).Compile();
            }

            public IDashboardFilterBinding CreateBinding(DashboardFilterDescriptor descriptor)
            {
                return this.func(descriptor);
            }

            /// <summary>
            /// Searches public and non-public constructors and takes the first one with a single
            /// parameter that can accept descriptorType. Failing that, it falls back to a
            /// parameterless constructor and returns null if neither exists.
            /// </summary>
            private static ConstructorInfo GetApplicableConstructor(Type bindingType, Type descriptorType)
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
                foreach (var ctor in bindingType.GetConstructors(flags))
                {
                    var parameters = ctor.GetParameters();
                    if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(descriptorType))
                    {
                        return ctor;
                    }
                }

                return bindingType.GetConstructor(flags, null, Type.EmptyTypes, null);
            }
        }

        private DashboardFilterBindingFactory()
        {
        }

        private IDashboardFilterBindingFactory CreateFactory(Type filterType, Type descriptorType)
        {
            Type bindingType = ComponentControllerHelper.GetComponentType<IDashboardFilterBinding>(filterType);
            // A filter type with no registered binding type fails here, and the cache stores
            // nothing for it.
            if (bindingType == null)
            {
                throw new InvalidOperationException();
            }

            if (typeof(IDashboardFilterBindingFactory).IsAssignableFrom(bindingType))
            {
                // The true argument allows a non-public parameterless constructor.
                return (IDashboardFilterBindingFactory)Activator.CreateInstance(bindingType, true);
            }

            return new CompiledBindingExpressionFactory(bindingType, descriptorType);
        }

        IDashboardFilterBinding IDashboardFilterBindingFactory.CreateBinding(DashboardFilterDescriptor dashboardFilterDescriptor)
        {
            Type filterType = dashboardFilterDescriptor.DashboardFilter.GetType();
            // The key is the runtime filter type. The descriptor type seen on the first request
            // for that filter type is the one baked into the compiled factory.
            return factoryCache.GetOrAdd(filterType, _ => CreateFactory(filterType, dashboardFilterDescriptor.GetType())).CreateBinding(dashboardFilterDescriptor);
        }

        /// <summary>
        /// Static and concurrent, so parallel CreateBinding calls share it. GetOrAdd stores only
        /// one factory per filter type, even if two threads race to build it.
        /// </summary>
        private static ConcurrentDictionary<Type, IDashboardFilterBindingFactory> factoryCache = new ConcurrentDictionary<Type, IDashboardFilterBindingFactory>();
    }
}

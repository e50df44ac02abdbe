/*
 * Creates the runtime binding for a dashboard descriptor. It finds the binding type registered for
 * the dashboard's type and builds one factory per dashboard type, cached statically. A binding
 * type that is itself a factory is instantiated and used directly; otherwise a compiled expression
 * calls its constructor, so reflection runs once per dashboard type.
 */
using SelleZo.Sequence.Configuration;
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    using Configuration;

    internal sealed class DashboardBindingFactory : IDashboardBindingFactory
    {
        internal static DashboardBindingFactory Instance { get; } = new DashboardBindingFactory();

        /// <summary>
        /// Keyed by dashboard type only, so the descriptor type captured when an entry is first
        /// built is reused for later descriptors of that dashboard type. Concurrent first calls may
        /// run the value factory more than once, and only one result is kept.
        /// </summary>
        static ConcurrentDictionary<Type, IDashboardBindingFactory> factoryCache = new ConcurrentDictionary<Type, IDashboardBindingFactory>();

        private DashboardBindingFactory()
        {
        }

        private IDashboardBindingFactory CreateFactory(Type DashboardType, Type descriptorType)
        {
            Type bindingType = ComponentControllerHelper.GetComponentType<IDashboardBinding>(DashboardType);
            // A dashboard type with no resolvable binding type ends here with an
            // InvalidOperationException that carries no message.
            if (bindingType == null)
            {
                throw new InvalidOperationException();
            }
            if (typeof(IDashboardBindingFactory).IsAssignableFrom(bindingType))
            {
                return (IDashboardBindingFactory)Activator.CreateInstance(bindingType, true);
            }
            return new CompiledDashboardBindingFactory(bindingType, descriptorType);
        }

        IDashboardBinding IDashboardBindingFactory.CreateBinding(DashboardDescriptor DashboardDescriptor)
        {
            Type DashboardType = DashboardDescriptor.Dashboard.GetType();

            return factoryCache
                .GetOrAdd(DashboardType, (_) => CreateFactory(DashboardType, DashboardDescriptor.GetType()))
                .CreateBinding(DashboardDescriptor);
        }

        private class CompiledDashboardBindingFactory : IDashboardBindingFactory
        {
            private Func<DashboardDescriptor, IDashboardBinding> func;

            public CompiledDashboardBindingFactory(Type bindingType, Type descriptorType)
            {
                var ctor = GetApplicableConstructor(bindingType, descriptorType);
                var parameter = Expression.Parameter(typeof(object), "");
                var converted = Expression.Convert(parameter, descriptorType);
                // A parameterless constructor is called without the descriptor. A one-argument
                // constructor receives the object parameter cast to the captured descriptor type,
                // and that cast throws InvalidCastException at call time for a descriptor of
                // another type.
                var newExpression = ctor.GetParameters().Length == 0
                    ? Expression.New(ctor)
                    : Expression.New(ctor, converted);
                var lambda = Expression.Lambda<Func<DashboardDescriptor, IDashboardBinding>>(newExpression, parameter);
                func = lambda.Compile();
            }

            public IDashboardBinding CreateBinding(DashboardDescriptor descriptor)
            {
                return func(descriptor);
            }

            private static ConstructorInfo GetApplicableConstructor(Type bindingType, Type descriptorType)
            {
                ConstructorInfo[] constructors = bindingType.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (var ctor in constructors)
                {
                    var parameters = ctor.GetParameters();
                    // Takes the first one-parameter constructor whose parameter accepts the
                    // descriptor type, including a base type. GetConstructors returns no fixed
                    // order; with no match, the parameterless constructor is returned, or null if
                    // there is none.
                    if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(descriptorType))
                    {
                        return ctor;
                    }
                }
                return bindingType.GetConstructor(
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                    null,
                    Type.EmptyTypes,
                    null);
            }
        }

    }
}

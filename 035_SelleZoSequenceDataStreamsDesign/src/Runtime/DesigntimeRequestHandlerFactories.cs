/*
 * Creates request handlers of type T through compiled constructor calls. GetFactory looks up the
 * delegate for the model type and the descriptor's runtime type, building it once via
 * GenerateFactory, and invokes it with the descriptor to get a new handler. GenerateFactory finds
 * the component type registered for the model, picks a constructor through
 * GetApplicableConstructor and compiles an expression that calls it. Instance is the only object
 * per T because the constructor is private.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    /// <summary>
    /// Builds and caches one compiled constructor delegate per model type and descriptor type,
    /// separately for each handler type T.
    /// </summary>
    internal sealed class DesigntimeRequestHandlerFactories<T> : IRequestHandlerFactories<T>
    {
        internal static DesigntimeRequestHandlerFactories<T> Instance { get; } = new DesigntimeRequestHandlerFactories<T>();

        private static ConcurrentDictionary<Tuple<Type, Type>, RequestHandlerFactoryDelegate> cache = new ConcurrentDictionary<Tuple<Type, Type>, RequestHandlerFactoryDelegate>();

        private DesigntimeRequestHandlerFactories()
        {

        }

        delegate T RequestHandlerFactoryDelegate(object model);

        T IRequestHandlerFactories<T>.GetFactory(Type modelType, object descriptor)
        {
            // A null descriptor throws NullReferenceException here. Under contention GetOrAdd may
            // run the factory more than once, but only one delegate is stored and returned.
            var descriptorType = descriptor.GetType();
            // The key is the model type and the descriptor type, since the descriptor type is
            // compiled into the delegate.
            return cache.GetOrAdd(Tuple.Create(modelType, descriptorType), _ =>
            {
                return GenerateFactory(modelType, descriptorType);
            }).Invoke(descriptor);
        }

        private static RequestHandlerFactoryDelegate GenerateFactory(Type modelType, Type descriptorType)
        {
            Type factoryType = null;
            // This is true when T is IRequestHandlerFactory or one of its base types. In that case
            // a design-time factory component registered for the model is preferred over the plain
            // T component.
            if (typeof(T).IsAssignableFrom(typeof(IRequestHandlerFactory)))
            {
                factoryType = ComponentControllerHelper.GetComponentType<IDesigntimeRequestHandlerFactory>(modelType);
            }

            if (factoryType == null)
            {
                factoryType = ComponentControllerHelper.GetComponentType<T>(modelType);
            }

            // A missing component for the model type ends in an InvalidOperationException with no
            // message. The cache stores nothing for this key, so the next call tries again.
            if (factoryType == null)
            {
                throw new InvalidOperationException();
            }

            var constructor = GetApplicableConstructor(factoryType, descriptorType);
            if (constructor == null)
            {
                throw new InvalidOperationException();
            }

            // The delegate takes the descriptor as object. A parameterless constructor ignores it;
            // otherwise it is cast to descriptorType, which always matches because the cache key
            // includes the descriptor's runtime type.
            var parameter = Expression.Parameter(typeof(object), "");
            Expression body = null;
            if (constructor.GetParameters().Length == 0)
            {
                body = Expression.New(constructor);
            }
            else
            {
                var cast = Expression.Convert(parameter, descriptorType);
                body = Expression.New(constructor, cast);
            }

            return Expression.Lambda<RequestHandlerFactoryDelegate>(body, parameter).Compile();
        }

        /// <summary>
        /// Receives the descriptor type in its modelType parameter. Returns the first public or
        /// non-public instance constructor whose single parameter accepts that type; failing that,
        /// it returns the parameterless one, or null when neither exists. When several constructors
        /// match, the winner depends on reflection's ordering, which is not guaranteed.
        /// </summary>
        private static ConstructorInfo GetApplicableConstructor(Type factoryType, Type modelType)
        {
            foreach (var current in factoryType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var parameters = current.GetParameters();
                if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(modelType))
                {
                    return current;
                }
            }

            return factoryType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        }
    }
}

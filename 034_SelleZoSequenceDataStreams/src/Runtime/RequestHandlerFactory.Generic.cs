/*
 * Creates handler objects of type T for a request model type. For each pair of model type and
 * descriptor type, it compiles one delegate that calls a constructor of the component type
 * ComponentControllerHelper reports for the model. GetFactory looks up or builds that delegate and
 * calls it with the descriptor. GenerateFactory picks the constructor through
 * GetApplicableConstructor and compiles an expression tree around it. Callers reach all of this
 * through the static Instance and the explicit interface method.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Builds request handlers of type T for a request model type, caching one compiled constructor
    /// delegate per model type and descriptor type for the life of the process.
    /// </summary>
    internal sealed class RequestHandlerFactories<T> : IRequestHandlerFactories<T>
    {
        static ConcurrentDictionary<Tuple<Type, Type>, RequestHandlerFactoryDelegate> cache = new ConcurrentDictionary<Tuple<Type, Type>, RequestHandlerFactoryDelegate>();
        /// <summary>
        /// One instance per closed T, created together with the type; the private constructor
        /// prevents any other instance from being made.
        /// </summary>
        static RequestHandlerFactories<T> instance = new RequestHandlerFactories<T>();

        RequestHandlerFactories()
        {
        }

        internal static RequestHandlerFactories<T> Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The cache is keyed by model type and descriptor type, since the descriptor type decides
        /// the constructor and cast compiled into the delegate.
        /// </summary>
        private T GetFactory(Type modelType, object descriptor)
        {
            var descriptorType = descriptor.GetType();

            // GetOrAdd may run GenerateFactory more than once when threads race on a new key, but
            // only one delegate is stored and used from then on.
            var factory = cache.GetOrAdd(Tuple.Create(modelType, descriptorType), _ => GenerateFactory(modelType, descriptorType));

            return factory(descriptor);
        }

        static RequestHandlerFactoryDelegate GenerateFactory(Type modelType, Type descriptorType)
        {
            var componentType = ComponentControllerHelper.GetComponentType<T>(modelType);

            if (componentType == null)
            {
                // Thrown when the model type maps to no component type for T.
                throw new InvalidOperationException();
            }

            var constructor = GetApplicableConstructor(componentType, descriptorType);

            if (constructor == null)
            {
                throw new InvalidOperationException();
            }

            var modelParameter = Expression.Parameter(typeof(object), "");
            Expression expression = null;

            // A parameterless constructor ignores the descriptor. Otherwise the object argument is
            // cast to the descriptor's runtime type D and passed in, compiling to the equivalent
            // of new C((D)descriptor).
            if (constructor.GetParameters().Length == 0)
            {
                expression = Expression.New(constructor);
            }
            else
            {
                var convert = Expression.Convert(modelParameter, descriptorType);
                expression = Expression.New(constructor, convert);
            }

            var lambda = Expression.Lambda<RequestHandlerFactoryDelegate>(expression, modelParameter);

            return lambda.Compile();
        }

        private static ConstructorInfo GetApplicableConstructor(Type factoryType, Type modelType)
        {
            foreach (var constructor in factoryType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var parameters = constructor.GetParameters();

                // Takes the first constructor, in the order reflection returns them, that has
                // exactly one parameter accepting the type passed as modelType, which is the
                // descriptor type when called from GenerateFactory. A parameter typed object
                // accepts any descriptor. Only when none matches does the code fall back to a
                // parameterless constructor, and that lookup returns null if there is none.
                if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(modelType))
                {
                    return constructor;
                }
            }

            return factoryType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        }

        T IRequestHandlerFactories<T>.GetFactory(Type modelType, object descriptor)
        {
            return GetFactory(modelType, descriptor);
        }

        private delegate T RequestHandlerFactoryDelegate(object model);
    }
}

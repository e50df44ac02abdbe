/*
 * Registers services by type and resolves them through a lookup chain. GetService first calls a
 * locally registered callback, then asks the optional parent provider, and finally falls back to a
 * shared provider for ISystemValueProvider. Registrations are stored as parameterless callbacks,
 * so fixed instances, caller lambdas and compiled constructor calls are all handled the same way.
 * Each type can be registered once, because every AddService overload uses Dictionary.Add.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Linq
{
    public sealed class EntityCommonServices : IServiceProvider
    {
        /// <summary>
        /// Shared fallback returned when neither this container nor its parent supplies an
        /// ISystemValueProvider, so callers of that interface get a non-null provider.
        /// </summary>
        private static readonly ISystemValueProvider sys = new EmptySystemValueProvider();

        private readonly IDictionary<Type, Func<object>> services;
        private IServiceProvider parentProvider;

        public EntityCommonServices() : this(null)
        {
        }

        public EntityCommonServices(IServiceProvider parentProvider)
        {
            this.parentProvider = parentProvider;
            services = new Dictionary<Type, Func<object>>();
        }

        public object GetService(Type serviceType)
        {
            object service = null;
            Func<object> callback = null;
            // A registered callback that returns null does not end the lookup; the parent provider
            // is still asked.
            if (services.TryGetValue(serviceType, out callback))
            {
                service = callback();
            }

            if (service == null && parentProvider != null)
            {
                service = parentProvider.GetService(serviceType);
            }

            // The fallback applies only after both the local and parent lookups return null.
            if (service == null && serviceType == typeof(ISystemValueProvider))
            {
                return sys;
            }

            return service;
        }

        public TInterface GetService<TInterface>()
        {
            var service = GetService(typeof(TInterface));
            // A missing service yields default(TInterface), which is null for reference types; a
            // service of the wrong type makes the cast below throw InvalidCastException.
            if (service == null)
            {
                return default(TInterface);
            }

            return (TInterface)service;
        }

        /// <summary>
        /// Registers serviceType as its own implementation, so each resolution constructs a new
        /// serviceType through its parameterless constructor.
        /// </summary>
        public void AddService(Type serviceType)
        {
             AddService(serviceType, CreateFactory(serviceType));
        }

        public void AddService(Type serviceType, object serviceInstance)
        {
            // The closure holds this one instance, so every resolution returns the same object.
            services.Add(serviceType, () => serviceInstance);
        }

        public void AddService(Type serviceType, Func<object> callback)
        {
            services.Add(serviceType, callback);
        }

        public void AddService<TInterface, TInstance>()
        {
            services.Add(typeof(TInterface), CreateFactory<TInterface, TInstance>());
        }

        public void AddService<TInterface>(TInterface instance)
        {
            Func<object> instanceCreator = () => instance;
            services.Add(typeof(TInterface), instanceCreator);
        }

        public void AddService<TInterface>(Func<TInterface> callback)
        {
            // The wrapper calls the caller's callback on every resolution; whether results are
            // shared depends on that callback.
            Func<object> instanceCreator = () => callback();
            services.Add(typeof(TInterface), instanceCreator);
        }

        public void RemoveService(Type serviceType)
        {
            services.Remove(serviceType);
        }

        private static Func<object> CreateFactory<TInterface, TInstance>()
        {
            Type instanceType = typeof(TInstance);
            return CreateFactory(instanceType);
        }

        /// <summary>
        /// Builds and compiles () =&gt; (object)new instanceType(). Expression.New needs a public
        /// parameterless constructor, or it throws when the factory is created. The Convert step
        /// turns the result into object, boxing value types, and is skipped when the type is
        /// already object.
        /// </summary>
        private static Func<object> CreateFactory(Type instanceType)
        {
            Expression initializer = Expression.New(instanceType);
            if (instanceType != typeof(object))
            {
                initializer = Expression.Convert(initializer, typeof(object));
            }

            Expression<Func<object>> factoryExpression = Expression.Lambda<Func<object>>(initializer);
            return factoryExpression.Compile();
        }

        private class EmptySystemValueProvider : ISystemValueProvider
        {
            internal EmptySystemValueProvider()
            {
            }

            /// <summary>
            /// Reports no members as supported, so callers that check IsSupported never assign its
            /// values.
            /// </summary>
            public bool IsSupported(Sequence.Data.Modeling.EntityProperty member)
            {
                return false;
            }

            public object GetValue(Sequence.Data.Modeling.EntityProperty member)
            {
                return Sequence.Utility.TypeUtilEx.GetDefault(member.ClrMember);
            }
        }
    }
}

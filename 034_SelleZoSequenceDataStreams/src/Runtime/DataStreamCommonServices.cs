/*
 * A type-keyed service container that can be chained to a parent container. A service is
 * registered either as a ready instance or as a callback wrapped in a private factory object. On
 * the first GetService call for a type, a factory is swapped for the instance it creates, so each
 * callback runs once per container. Types this container does not hold, or holds as null, are
 * looked up in the inner container, if one was given.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public class DataStreamCommonServices
    {
        #region Private Fields

        /// <summary>
        /// Fallback container, queried only when this one yields null; null ends the chain.
        /// </summary>
        private DataStreamCommonServices innerServices;

        /// <summary>
        /// HybridDictionary returns null for a missing key, so a lookup for an unregistered type
        /// yields null and does not throw.
        /// </summary>
        private readonly HybridDictionary services;

        /// <summary>
        /// Guards only the swap of a factory for its created instance; plain reads and
        /// registrations do not take it.
        /// </summary>
        private object lockObject;

        #endregion

        #region Constructors

        public DataStreamCommonServices() : this(null) { }

        public DataStreamCommonServices(DataStreamCommonServices innerServices)
        {
            this.innerServices = innerServices;
            this.services = new HybridDictionary();
            this.lockObject = new object();
        }

        #endregion

        #region Public Members

        public TInterface GetService<TInterface>()
        {
            var service = this.GetService(typeof(TInterface));
            if (service == null) return default(TInterface);
            return (TInterface)service;
        }

        /// <summary>
        /// A registered instance is returned directly. A factory is turned into an instance and
        /// cached, and a null result falls through to the inner container.
        /// </summary>
        public virtual object GetService(Type serviceType)
        {
            var service = this.services[serviceType];
            if (service is ServiceFactory)
            {
                lock (lockObject)
                {
                    // Read again under the lock because another thread may already have replaced
                    // the factory; without this the callback could run twice and two instances
                    // could be handed out.
                    service = this.services[serviceType];
                    if (service is ServiceFactory)
                    {
                        service = ((ServiceFactory)service).CreateInstance();
                        // From now on this type maps to the created object and the factory is
                        // dropped. If the callback returned null, null is stored and later lookups
                        // go to the inner container.
                        this.services[serviceType] = service;
                    }
                }
            }

            // Example: an inner container holds a logger and this one does not, so the inner
            // instance is returned. A type registered here hides the inner registration.
            if (service == null && this.innerServices != null)
            {
                service = this.innerServices.GetService(serviceType);
            }
            return service;
        }

        #endregion

        #region Add/Remove services

        public void AddService<TInterface>(TInterface instance)
        {
            this.AddService(typeof(TInterface), instance);
        }

        /// <summary>
        /// Deferred registration: the callback runs on the first GetService for TInterface, not at
        /// this call.
        /// </summary>
        public void AddService<TInterface>(Func<TInterface> callback)
        {
            this.AddService(typeof(TInterface), new GenericServiceFactory<TInterface>(callback));
        }

        /// <summary>
        /// Setting by indexer replaces any earlier registration for the same type, whether an
        /// instance or a factory.
        /// </summary>
        public void AddService(Type serviceType, object serviceInstance)
        {
            this.services[serviceType] = serviceInstance;
        }

        public void AddService(Type serviceType, Func<object> callback)
        {
            this.AddService(serviceType, new ObjectServiceFactory(callback));
        }

        /// <summary>
        /// Remove a service interface from the set of known services. 
        /// </summary>
        /// <typeparam name="TInterface">The type of service for which to look.</typeparam>
        public void RemoveService<TInterface>()
        {
            this.RemoveService(typeof(TInterface));
        }

        /// <summary>
        /// Remove a service interface from the set of known services.
        /// </summary>
        /// <param name="serviceType">The type of service to remove from the container.</param>
        public void RemoveService(Type serviceType)
        {
            // Removes only this container's entry; a registration with the same type in the inner
            // container becomes visible again.
            this.services.Remove(serviceType);
        }

        #endregion
        #region ServiceFactory classes

        /// <summary>
        /// Marker base class; GetService checks for it to tell a pending callback apart from a
        /// ready instance.
        /// </summary>
        private abstract class ServiceFactory
        {
            #region Ctor

            protected ServiceFactory()
            {
            }

            #endregion

            #region Abstract Methods

            internal abstract object CreateInstance();

            #endregion
        }

        private class GenericServiceFactory<TInterface> : ServiceFactory
        {
            private Func<TInterface> callback;

            public GenericServiceFactory(Func<TInterface> callback)
                : base()
            {
                this.callback = callback;
            }

            internal override object CreateInstance()
            {
                return this.callback();
            }
        }

        private class ObjectServiceFactory : ServiceFactory
        {
            private Func<object> callback;

            public ObjectServiceFactory(Func<object> callback) : base()
            {
                this.callback = callback;
            }

            internal override object CreateInstance()
            {
                return this.callback();
            }
        }

        #endregion        
    }
}

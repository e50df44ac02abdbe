/*
 * Keeps service objects keyed by their Type, so that a lookup returns a locally registered object,
 * or else asks an optional parent provider. Callbacks are stored as private factory wrappers, run
 * on the first lookup and then replaced in the table by what they return, so each callback runs at
 * most once. MakeReadOnly locks this instance and every DataContextCommonServices parent above it.
 * After that, adding or removing a type throws unless the type is in the static optional list.
 */
using System;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.Diagnostics.CodeAnalysis;
using SelleZo.Sequence;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Diagnostics;


namespace SelleZo.Sequence.Data
{
    public sealed class DataContextCommonServices : IServiceProvider
    {
        /// <summary>
        /// Types that may still be added or removed after MakeReadOnly; the static constructor puts
        /// only EntityTimeZoneInfo in it.
        /// </summary>
        private static IList<Type> optionalServices;
        /// <summary>
        /// Maps a Type to either a ready instance or a ServiceFactory that has not run yet.
        /// </summary>
        private readonly HybridDictionary services;
        private IServiceProvider parentProvider;
        /// <summary>
        /// Set by MakeReadOnly and never cleared here, so the lock is one-way.
        /// </summary>
        private bool isReadOnly;


        static DataContextCommonServices()
        {
            optionalServices = new List<Type>();
            optionalServices.Add( typeof( SelleZo.Sequence.Linq.EntityTimeZoneInfo ) );
        }


        public DataContextCommonServices()
            : this( null )
        {
        }


        public DataContextCommonServices( IServiceProvider parentProvider )
        {
            this.parentProvider = parentProvider;
            this.services = new HybridDictionary();
        }


        public TInterface GetService<TInterface>()
        {
            object result = GetService( typeof( TInterface ) );
            if( result == null )
            {
                // Returns default instead of casting null, because unboxing null to a value-type
                // TInterface would throw.
                return default( TInterface );
            }

            return (TInterface)result;
        }


        public object GetService( Type serviceType )
        {
            Guard.ArgumentNotNull( "serviceType", serviceType );

            // The HybridDictionary indexer yields null for a type that is not registered, which
            // leads to the parent lookup below.
            object result = services[serviceType];

            ServiceFactory factory = result as ServiceFactory;
            if( factory != null )
            {
                result = factory.CreateInstance();
                // Caches the product over the factory so later lookups skip the callback. If the
                // callback returns null, null is stored, the callback is not run again, and the
                // parent answers from then on.
                services[serviceType] = result;
            }

            // A local entry shadows the parent's, so the parent is asked only when nothing
            // non-null is held here.
            if( result == null && parentProvider != null )
            {
                result = parentProvider.GetService( serviceType );
            }

            return result;
        }


        public void AddService<TInterface>( TInterface instance )
        {
            this.AddService( typeof( TInterface ), instance );
        }


        public void AddService<TInterface>( Func<TInterface> callback )
        {
            this.AddService( typeof( TInterface ), new GenericServiceFactory<TInterface>( callback ) );
        }


        public void AddService( Type serviceType, object serviceInstance )
        {
            Guard.ArgumentNotNull( "serviceType", serviceType );
            Guard.ArgumentNotNull( "serviceInstance", serviceInstance );

            if( isReadOnly && !IsOptionalService( serviceType ) )
            {
                throw ThrowUtil.OperationOnReadOnlyItem();
            }

            // Overwrites any earlier entry for the type, including a factory that has not run yet.
            services[serviceType] = serviceInstance;
        }


        public void AddService( Type serviceType, Func<object> callback )
        {
            this.AddService( serviceType, new ObjectServiceFactory( callback ) );
        }


        public void RemoveService<TInterface>()
        {
            this.RemoveService( typeof( TInterface ) );
        }


        public void RemoveService( Type serviceType )
        {
            if( isReadOnly && !IsOptionalService( serviceType ) )
            {
                throw ThrowUtil.OperationOnReadOnlyItem();
            }

            // Removing a type that is not registered leaves the table unchanged.
            services.Remove( serviceType );
        }


        internal void MakeReadOnly()
        {
            isReadOnly = true;
            // Propagates only through parents of this same class; a parent of another
            // IServiceProvider type stays writable.
            if( parentProvider != null && parentProvider is DataContextCommonServices )
            {
                ( (DataContextCommonServices)parentProvider ).MakeReadOnly();
            }
        }


        private static bool IsOptionalService( Type serviceType )
        {
            return optionalServices.Contains( serviceType );
        }


        /// <summary>
        /// Lets GetService tell deferred entries apart from stored instances with a type test.
        /// </summary>
        private abstract class ServiceFactory
        {
            internal abstract object CreateInstance();
        }


        private class GenericServiceFactory<TInterface> : ServiceFactory
        {
            private Func<TInterface> callback;


            public GenericServiceFactory( Func<TInterface> callback )
            {
                this.callback = callback;
            }


            internal override object CreateInstance()
            {
                return this.callback.Invoke();
            }
        }


        private class ObjectServiceFactory : ServiceFactory
        {
            private Func<object> callback;


            public ObjectServiceFactory( Func<object> callback )
            {
                this.callback = callback;
            }


            internal override object CreateInstance()
            {
                return this.callback.Invoke();
            }
        }
    }
}

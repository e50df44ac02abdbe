/*
 * Per-request runtime state linking an IRequest to the data stream descriptor that serves it.
 * Constructing it publishes the context and a runtime expression into the request's Properties and
 * creates a synchronization context bound to this instance. DetachProperties undoes this by
 * disposing every disposable property value and clearing the dictionary.
 */
using System;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class DataStreamContext
    {
        private DataStreamDescriptor descriptor;
        private IRequest request;        
        private SynchronizationContext synchronizationContext;

        internal DataStreamContext(IRequest request, DataStreamDescriptor descriptor)
        {                     
            this.request = request;
            this.descriptor = descriptor;
            // Stores itself on the request so handlers further down can get it back with
            // GetProperty under this key, as DataHandler does.
            this.request.Properties.Add(DataStreamPropertyKeys.DataStreamContext, this);

            // A configured IRuntimeExpressionFactory takes precedence; otherwise the default
            // RuntimeExpression.Create() is used.
            var factory = descriptor.Configuration.Services.GetService<IRuntimeExpressionFactory>();
            if (factory != null)
            {
                this.request.Properties.Add(DataStreamPropertyKeys.RuntimeExpression, factory.CreateRuntimeExpression());
            }
            else
            {
                // Default to SelleZo.Sequence.Expressions.RuntimeExpression..
                this.request.Properties.Add(DataStreamPropertyKeys.RuntimeExpression, RuntimeExpression.Create());
            }

            // Created after the properties are set, because its work items read the authenticated
            // user from this context's request.
            this.synchronizationContext = new DataStreamSynchronizationContext(this);
        }

        #region Public Members

        public DataStreamDescriptor Descriptor
        {
            get { return descriptor; }            
        }

        public IRequest Request
        {
            get { return request; }
        }
        
        public SynchronizationContext SynchronizationContext
        {
            get { return this.synchronizationContext; }
        }

        #endregion

        /// <summary>
        /// Disposes each IDisposable property value, swallowing its exceptions, and then clears all
        /// properties, this context entry included.
        /// </summary>
        internal void DetachProperties()
        {
            foreach (var propertyValue in this.request.Properties.Values)
            {
                var disposable = propertyValue as IDisposable;
                if (disposable != null)
                {
                    try
                    {
                        disposable.Dispose();
                    }
                    catch
                    {
                    }
                }
            }

            // After this, GetProperty lookups on the request return defaults, so this should be
            // called only once handling is finished.
            this.request.Properties.Clear();
        }
    }
}

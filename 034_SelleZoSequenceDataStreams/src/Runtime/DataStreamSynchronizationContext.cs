/*
 * A SynchronizationContext that runs callbacks under the security context of the request's
 * authenticated user. Post queues the callback on the thread pool, while Send runs it at once on
 * the calling thread. Either way a scope reads the AuthenticatedUser property from the
 * DataStreamContext's request, opens a security context for that user, and disposes it when the
 * callback returns.
 */
using System;
using System.Threading;

using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class DataStreamSynchronizationContext : SynchronizationContext
    {
        private readonly DataStreamContext context;

        internal DataStreamSynchronizationContext(DataStreamContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// The copy shares the same DataStreamContext, so callbacks on it use the same user.
        /// </summary>
        public override SynchronizationContext CreateCopy()
        {
            return new DataStreamSynchronizationContext(this.context);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            var item = new DataStreamSynchronizationWorkItem(this.context, d);
            // The user is resolved when the work item runs, not when it is posted, so a property
            // set in between still takes effect.
            ThreadPool.QueueUserWorkItem(item.Invoke, state);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            var item = new DataStreamSynchronizationWorkItem(this.context, d);
            // Runs synchronously and returns only after the callback and the scope disposal have
            // finished.
            item.Invoke(state);
        }

        private sealed class DataStreamSynchronizationWorkItem
        {
            private readonly DataStreamContext context;
            private readonly SendOrPostCallback d;

            internal DataStreamSynchronizationWorkItem(DataStreamContext context, SendOrPostCallback d)
            {
                this.context = context;
                this.d = d;
            }

            internal void Invoke(object state)
            {
                // here we restore the security context..
                using (new DataStreamSynchronizationScope(this.context))
                {
                    this.d(state);
                }
            }
        }

        private sealed class DataStreamSynchronizationScope : IDisposable
        {
            private IDisposable securityContext;

            internal DataStreamSynchronizationScope(DataStreamContext context)
            {
                // With no authenticated user stored, no security context is created and the
                // callback runs under whatever context the thread already has.
                var authenticatedUser = context.Request.GetProperty<AuthenticatedUser>(DataStreamPropertyKeys.AuthenticatedUser);
                if (authenticatedUser != null)
                {
                    this.securityContext = SecurityManager.CreateContext(authenticatedUser);
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                if (this.securityContext != null)
                {
                    this.securityContext.Dispose();
                }
            }
            #endregion
        }
    }
}

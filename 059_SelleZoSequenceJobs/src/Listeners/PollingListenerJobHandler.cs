/*
 * Declares an abstract generic handler that only forwards its constructor arguments to
 * ListenerJobHandler<T> and adds nothing else.
 */
using System;


namespace SelleZo.Sequence.Jobs.Listeners
{
    [Obsolete("This  Use ListenerJobHandler<T> instead")]
    public abstract class PollingListenerJobHandler<T> : ListenerJobHandler<T>
        where  T : class
    {
        protected PollingListenerJobHandler(JobDefinition jobDefinition, IServiceProvider serviceProvider)
            : base(jobDefinition, serviceProvider)
        {
        }
    }
}

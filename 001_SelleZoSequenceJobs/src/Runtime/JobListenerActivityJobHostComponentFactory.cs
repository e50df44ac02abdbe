/*
 * Builds a JobListenerActivityJobHostComponent from the host context and the configuration,
 * passing the collection through so the component can read maxConcurrentMessageHandlers.
 */
using System.Collections.Specialized;

namespace SelleZo.Sequence.Jobs.Runtime
{
    internal class JobListenerActivityJobHostComponentFactory : JobHostComponentFactory
    {
        #region Constructors

        public JobListenerActivityJobHostComponentFactory()
        { }

        #endregion

        #region Public Methods

        public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
        {
            return new JobListenerActivityJobHostComponent(context, config);
        }

        #endregion
    }
}

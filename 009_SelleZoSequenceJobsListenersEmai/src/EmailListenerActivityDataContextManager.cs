/*
 * Builds data contexts for one activity instance over the given data model, using the engine of
 * that instance's workflow. It adds a runtime expression bound to the instance and a system value
 * provider that fills instance and workflow ids.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities
{
    internal class EmailListenerActivityDataContextManager : DataContextManager
    {
        private ActivityInstance activityInstance;

        /// <summary>
        /// activityInstance must not be null, since its workflow's engine is read before the field
        /// is set.
        /// </summary>
        internal EmailListenerActivityDataContextManager(DataModel primaryModel, ActivityInstance activityInstance)
            : base(primaryModel, activityInstance.WorkflowInstance.Engine)
        {
            this.activityInstance = activityInstance;
        }

        protected ActivityInstance ActivityInstance
        {
            get { return activityInstance; }
        }

        protected override DataContextCommonServices CreateCommonServices()
        {
            // The base services are wrapped rather than replaced. The two method groups are handed
            // over as factory delegates instead of being called here.
            DataContextCommonServices services = new DataContextCommonServices(base.CreateCommonServices());
            services.AddService(CreateRuntimeExpression);
            services.AddService(CreateSystemValueProvider);
            return services;
        }

        private RuntimeExpression CreateRuntimeExpression()
        {
            return RuntimeExpression.Create(activityInstance);
        }

        private ISystemValueProvider CreateSystemValueProvider()
        {
            return new EmailListenerActivitySystemValueProvider(activityInstance);
        }
    }
}

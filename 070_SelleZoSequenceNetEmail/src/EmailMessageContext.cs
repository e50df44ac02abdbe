/*
 * Carries what message building needs: expression parameters for evaluation, a service provider
 * for lookups such as templates, and an optional activity instance. The shorter constructors all
 * chain to the last one, building parameters from the activity or workflow instance when none are
 * passed.
 */
using System;

namespace SelleZo.Sequence.Net.Email
{
    using Expressions;

    public class EmailMessageContext
    {
        private readonly SqExpressionParameters expressionParameters;
        private readonly ActivityInstance activityInstance;
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Leaves the activity instance null, so expression attachments, which reach the workflow
        /// through it, cannot be built with this context.
        /// </summary>
        public EmailMessageContext(SqExpressionParameters expressionParameters, IServiceProvider serviceProvider)
            : this(expressionParameters, serviceProvider, null)
        {
        }

        public EmailMessageContext(IServiceProvider serviceProvider, ActivityInstance activityInstance)
            : this(new SqExpressionParameters(RuntimeExpression.Create(activityInstance)), serviceProvider, activityInstance)
        {
        }

        public EmailMessageContext(IServiceProvider serviceProvider, WorkflowInstance workflowInstance, ActivityInstance activityInstance)
            : this(new SqExpressionParameters(RuntimeExpression.Create(workflowInstance, activityInstance)), serviceProvider, activityInstance)
        {
        }

        public EmailMessageContext(SqExpressionParameters expressionParameters, IServiceProvider serviceProvider, ActivityInstance activityInstance)
        {
            // Null parameters are replaced by parameters over an empty runtime expression, so
            // ExpressionParameters is never null.
            this.expressionParameters = expressionParameters ?? new SqExpressionParameters(RuntimeExpression.Create());
            this.activityInstance = activityInstance;
            this.serviceProvider = serviceProvider;
        }

        public SqExpressionParameters ExpressionParameters
        {
            get { return expressionParameters; }
        }

        public ActivityInstance ActivityInstance
        {
            get { return activityInstance; }
        }

        public IServiceProvider ServiceProvider
        {
            get { return serviceProvider; }
        }
    }
}

using System;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Runtime.Web.UI.UserControls
{
    /// <summary>
    /// Resolves the default values of form fields for the portal's form rendering: each default
    /// expression is run in the runtime context of the activity instance (none for a dashboard
    /// filter form), the message instance and the HTTP request.
    /// </summary>
    public class FormViewDefaultValueResolver : IFormDefaultValueProvider
    {
        private RuntimeExpression rt;
        private ActivityInstance activityInstance;

        public FormViewDefaultValueResolver(ActivityInstance activityInstance, IHttpContext httpContext)
            : this(activityInstance, null, httpContext)
        {
        }

        public FormViewDefaultValueResolver(ActivityInstance activityInstance, MessageInstance messageInstance, IHttpContext httpContext)
        {
            this.activityInstance = activityInstance;
            this.rt = RuntimeExpression.Create(activityInstance, messageInstance, httpContext);
        }

        internal ActivityInstance ActivityInstance
        {
            get { return this.activityInstance; }
        }

        /// <summary>
        /// An expression that fails to evaluate is traced and gives null, so one bad default does
        /// not break rendering of the form.
        /// </summary>
        public object GetDefaultValue(SqExpression expression)
        {
            try
            {
                return expression.Invoke<object>(this.rt);
            }
            catch (Exception ex)
            {
                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceData(System.Diagnostics.TraceEventType.Error, ex);
                }
            }

            return null;
        }

        RuntimeExpression IFormDefaultValueProvider.Context
        {
            get { return this.rt; }
        }

        object IFormDefaultValueProvider.GetValue(SqExpression expression)
        {
            return this.GetDefaultValue(expression);
        }
    }
}

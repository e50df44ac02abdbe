using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms.Activities;
using System;
using System.ComponentModel;
using TaskActivity = SelleZo.Sequence.Forms.Activities.TaskActivity;

namespace SelleZo.Sequence.Forms.ComponentModel
{
    internal sealed class TaskActivityTypeDescriptionProvider : ActivityTypeDescriptionProvider<TaskActivity>
    {
        public TaskActivityTypeDescriptionProvider()
            : base()
        {
        }

        public TaskActivityTypeDescriptionProvider(TypeDescriptionProvider parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Ignores the requested type and arguments and always returns a new TaskActivity with
        /// default subject and body expressions.
        /// </summary>
        public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
        {
            TaskActivity task = new TaskActivity();

            // The body format follows the new task's message format: HTML messages get the HTML
            // string format, all others the plain string format. The subject is always a plain string.
            var format = ((IMessageActivity)task).Message.Format == Messaging.MessageFormat.Html ? SqExpressionFormat.HtmlString : SqExpressionFormat.String;
            ((IMessageActivity)task).Message.Subject = SqExpression.Create(Rs.CmMessageDefaultSubject, SqExpressionFormat.String);
            ((IMessageActivity)task).Message.Body = SqExpression.Create(Rs.CmMessageDefaultTaskBody, format);

            return task;
        }
    }
}

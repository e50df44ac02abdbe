using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms.Activities;
using System;
using System.ComponentModel;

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

            // The body format follows the new task's message format: HTML messages get the
            // NHibernate expression format, all others C#. The subject is always created as C#.
            var format = ((IMessageActivity)task).Message.Format == Messaging.MessageFormat.Html ? SqExpressionFormat.NHibernate : SqExpressionFormat.Csharp;
            ((IMessageActivity)task).Message.Subject = SqExpression.Create(Rs.CmMessageDefaultSubject, SqExpressionFormat.Csharp);
            ((IMessageActivity)task).Message.Body = SqExpression.Create(Rs.CmMessageDefaultTaskBody, format);

            return task;
        }
    }
}

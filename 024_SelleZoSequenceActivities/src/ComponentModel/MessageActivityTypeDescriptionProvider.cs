using System;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Type description provider of the message activity: a new activity from the designer gets
	/// the default subject and body (the body in the message's format).
	/// </summary>
	internal sealed class MessageActivityTypeDescriptionProvider : ActivityTypeDescriptionProvider<MessageActivity>
	{
		public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
		{
			var activity = new MessageActivity();
			var format = activity.Message.Format == MessageFormat.Html ? SqExpressionFormat.HtmlString : SqExpressionFormat.String;
			activity.Message.Subject = SqExpression.Create(Rs.CmMessageDefaultSubject, SqExpressionFormat.String);
			activity.Message.Body = SqExpression.Create(Rs.CmMessageDefaultBody, format);
			return activity;
		}
	}
}

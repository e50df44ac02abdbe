/*
 * Lets an activity expose a Message; OperationalActivity.CreateMessageInstances reads it only from
 * derived classes that implement this.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities
{
	public interface IMessageActivity
	{
		Message Message { get; }
	}
}

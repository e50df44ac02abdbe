using System;
using SelleZo.Sequence;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.Subscription.BuiltinTherads
{

	/// <summary>
	/// Interface adding mark capability. Defines 2 methods used in the class CheckItem to
	/// mark items in instance table ADSSInstances with timestamp.
	/// ADSS(ADUM) service "owns" marked instances as long as the timestamp is not to old.
	/// </summary>
	public interface ISubscriber
	{
		/// <summary>
		/// Method used to set timestamp to mark given item.
		/// </summary>
		/// <param name="instanceId">
		/// item instance id
		/// </param>
		/// <param name="timeout">
		/// timeout is added to curent timestamp do the db
		/// </param>
		/// <param name="output">
		/// used when subscribing to retrieve output parameters
		/// from the datalayer
		/// </param>
		void Subscribe(IWorkflowEngine engine, System.Guid instanceId, int timeout, out object[] ouput);

		/// <summary>
		/// Method used to unmark given item.
		/// </summary>
		/// <param name="instanceId">
		/// item instance id
		/// </param>
		/// <param name="output">
		/// item's tenantId
		/// </param>
		void Unsubscribe(IWorkflowEngine engine, System.Guid instanceId, out object[] output);
	}
}

/*
 * Event contract with a handler for a completed synchronization cycle.
 */
using System;

namespace SelleZo.Sequence.WindowsServices.ADSS.Events
{
	public interface IAfterSynchronizationCycleCompleted : IEvent
	{
		void OnAfterSynchronizationCycleCompleted(Object sender, EventArgs args);
	}
}

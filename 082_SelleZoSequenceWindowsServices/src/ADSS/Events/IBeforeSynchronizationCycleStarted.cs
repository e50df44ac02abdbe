/*
 * Event contract with a handler for a synchronization cycle that is starting.
 */
using System;

namespace SelleZo.Sequence.WindowsServices.ADSS.Events
{
	public interface IBeforeSynchronizationCycleStarted : IEvent
	{
		void OnBeforeSynchronizationCycleStarted(Object sender, EventArgs args);
	}
}

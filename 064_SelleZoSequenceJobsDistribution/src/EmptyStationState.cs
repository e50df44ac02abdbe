/*
 * Null-object singleton state: messages, Stop, Dispose and event subscriptions are all ignored,
 * and the private constructor keeps Instance the only object.
 */
using System;

namespace SelleZo.Sequence.Jobs.Distribution
{
    internal sealed class EmptyStationState : IStationState
    {
        public static IStationState Instance { get; } = new EmptyStationState();

        private EmptyStationState()
        {
        }

        void IStationState.OnMessage(Message notificationMessage)
        {
        }

        void IStationState.Start()
        {
            // Start throws, so this state must be replaced before anything starts it.
            throw new InvalidOperationException();
        }

        void IStationState.Stop()
        {
        }

        event Action<IStationState> IStationState.ChangeState
        {
            add { }
            remove { }
        }

        void IDisposable.Dispose()
        {
        }
    }
}

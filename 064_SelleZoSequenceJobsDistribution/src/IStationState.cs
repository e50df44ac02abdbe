using SelleZo.Sequence.Jobs.Distribution.Messages;
using System;

namespace SelleZo.Sequence.Jobs.Distribution
{
    public interface IStationState : IDisposable
    {
        /// <summary>
        /// Raised by a state to ask its station to move to the given state.
        /// </summary>
        event Action<IStationState> ChangeState;

        /// <summary>
        /// Called when a message is received.
        /// </summary>
        /// <param name="notificationMessage">The notification message.</param>
        void OnMessage(Message notificationMessage);

        void Start();

        void Stop();
    }
}

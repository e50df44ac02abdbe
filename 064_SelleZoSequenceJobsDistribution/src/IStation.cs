using System;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Distribution
{
    public interface IStation : IDisposable
    {
        /// <summary>
        /// Holds the shared options, logger and cancellation token for this station.
        /// </summary>
        IStationContext StationContext { get; }

        event Action<IStationState> StateChanged;

        /// <summary>
        /// Raised before StateChanged for the same transition.
        /// </summary>
        event Action<IStationState> StateChanging;

        /// <summary>
        /// Starts the node and returns a Task.
        /// </summary>
        /// <returns></returns>
        Task ExecuteAsync();
    }
}

/*
 * Groups the worker and leader state factories behind one interface.
 */
namespace SelleZo.Sequence.Jobs.Distribution
{
    internal interface IStationStatesFactory
    {
        IWorkerStatesFactory WorkerStatesFactory { get; }

        ILeaderStatesFactory LeaderStatesFactory { get; }
    }
}

/*
 * Declares the per-station context that station states share: identity, message and timing
 * options, logger, cancellation token and a comparer for station details. It is disposable.
 */
using SelleZo.Sequence.Logging;
using System;
using System.Threading;

namespace SelleZo.Sequence.Jobs.Distribution
{
    public interface IStationContext : IDisposable
    {
        MessageOptions MessageOptions { get; }

        /// <summary>
        /// Gets the cancellation token.
        /// </summary>
        /// <value>The cancellation token.</value>
        CancellationToken CancellationToken { get; }

        IStationDetails Details { get; }

        IStationDetailsComparer StationDetailsComparer { get; }

        ILogger Logger { get; }

        TimingOptions TimingOptions { get; }
    }
}

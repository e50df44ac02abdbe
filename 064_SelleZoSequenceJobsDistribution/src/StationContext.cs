namespace SelleZo.Sequence.Jobs.Distribution
{
    using System;
    using System.Threading;

    using SelleZo.Sequence.Jobs.Distribution.Messages;
    using SelleZo.Sequence.Jobs.Utility;
    using SelleZo.Sequence.Logging;

    /// <summary>
    /// Shared settings and services for one station; disposing it disposes the logger.
    /// </summary>
    public class StationContext : IStationContext, IDisposable
    {
        #region Private members

        bool isDisposed = false;

        #endregion

        #region Properties

        public MessageOptions MessageOptions { get; }

        public IStationDetails Details { get; }

        public IStationDetailsComparer StationDetailsComparer { get; }

        public CancellationToken CancellationToken { get; }

        public ILogger Logger { get; }

        public TimingOptions TimingOptions { get; }

        #endregion Properties

        protected StationContext(
            IStationDetails stationDetails,
            IStationDetailsComparer stationDetailsComparer,
            CancellationToken cancellationToken,
            ILogger logger,
            MessageOptions messageOptions,
            TimingOptions timingOptions)
        {
            this.Details = stationDetails ?? throw new ArgumentNullException(nameof(stationDetails));
            this.StationDetailsComparer = stationDetailsComparer ?? throw new ArgumentNullException(nameof(stationDetailsComparer));
            this.CancellationToken = cancellationToken;
            this.Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // The reported parameter name is the property name, which reads the same as the
            // parameter.
            this.MessageOptions = messageOptions ?? throw new ArgumentNullException(nameof(MessageOptions));
            this.TimingOptions = timingOptions ?? throw new ArgumentNullException(nameof(timingOptions));
        }

        /// <summary>
        /// Subclasses that override should call the base to keep the logger disposed.
        /// </summary>
        protected virtual void OnDisposing()
        {
            Logger.Dispose();
        }

        /// <summary>
        /// Runs OnDisposing at most once, however often Dispose is called.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    OnDisposing();
                }

                isDisposed = true;
            }
        }

        public void Dispose() => Dispose(true);
    }
}

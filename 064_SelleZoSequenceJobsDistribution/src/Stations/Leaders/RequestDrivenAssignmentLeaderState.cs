/*
 * Acts as leader by handing out work only when a station asks for it. Stations ask by reporting an
 * empty batch or by finishing one. WorkBatchAssignmentManager decides the assignments from the
 * stations' state in IStationsWorkBatchCache and raises SendAssignment, which becomes a message to
 * one station. Unlike the instant-assignment state, disconnects and timeouts only clean up the
 * cache and provider and start no new assignment. A resume message lifts the delay on the manager
 * and the provider only. Messages that do not name this leader explicitly are ignored.
 */
using System.Linq;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    internal class RequestDrivenAssignmentLeaderState : LeaderState
    {
        private readonly IStationsWorkBatchCache stationsWorkBatchCache;
        private readonly WorkBatchAssignmentManager workBatchAssignmentManager;
        private readonly IWorkBatchProvider workProvider;

        public RequestDrivenAssignmentLeaderState(LeaderStationContext context, IFilteredNotificationService notificationService, IStationsWorkBatchCache stationsWorkBatchCache)
            : base(context, notificationService)
        {
            this.stationsWorkBatchCache = stationsWorkBatchCache;
            this.workProvider = context.WorkBatchProvider;
            // Passing false is the one constructor difference from the instant-assignment state.
            // Assignments leave only through SendAssignment, which calls SendWorkAssignment.
            this.workBatchAssignmentManager = new WorkBatchAssignmentManager(context, this.stationsWorkBatchCache, this.Context.WorkBatchAssigner, workProvider, false);
            this.workBatchAssignmentManager.SendAssignment += this.SendWorkAssignment;
        }

        protected override void Run()
        {
            base.Run();
            // Broadcasts a query with no Recipients, then assigns from whatever the cache already
            // holds.
            this.QueryWorkBatch();
            this.workBatchAssignmentManager.EnsureWorkAssignment();
        }

        protected override StationReportMessage CreateStationReportMessage()
        {
            return new LeaderStationReportMessage
            {
                Sender = this.Context.Details,
                CurrentState = this.GetType().Name,
                AssignedStationDetails = new AssignedStationDetailsCollection(this.stationsWorkBatchCache.AssignedStations),
                UnassignedStationDetails = new UnassignedStationDetailsCollection(this.stationsWorkBatchCache.UnassignedStations)
            };
        }

        protected override void OnStationDisconnected(IStationDetails station, WorkBatchReport workBatchReport)
        {
            // The disconnected station's batch is failed as a whole when its report has no
            // succeeded items. Otherwise the report goes to SetFinished. No assignment follows, so
            // other stations receive the work only when they next ask.
            this.stationsWorkBatchCache.RemoveStation(station, batch =>
            {
                if (!workBatchReport.SucceededItems.Any())
                {
                    this.workProvider.SetFailed(batch);
                }
                else
                {
                    this.workProvider.SetFinished(workBatchReport);
                }
            });
        }

        protected override void OnStationsTimedout(System.Collections.Generic.IEnumerable<IStationDetails> stations)
        {
            // The batch of each timed-out station is passed to SetFailed. Nothing is reassigned
            // here.
            this.stationsWorkBatchCache.RemoveStations(stations, this.workProvider.SetFailed);
        }

        protected override StationDisconnectedMessage CreateStationDisconnectedMessage()
        {
            return new LeaderStationDisconnectedMessage
            {
                Sender = this.Context.Details,
                Recipients = this.stationsWorkBatchCache.AllStations
            };
        }

        protected override void OnMessage(WorkBatchReportMessage message)
        {
            if (message.IsExplicitlyIntendedFor(this.Context.Details))
            {
                this.OnMessageReceivedFromStation(message.Sender);

                // A false result marks a station the cache has just learned of. Its report is then
                // used neither to mark work pending nor to assign.
                if (!this.stationsWorkBatchCache.SetCurrentStationWork(message.Sender, message.WorkBatch, message.NextWorkBatchSize))
                {
                    // stationsWorkBatchCache detected new station
                    return;
                }

                // A non-empty batch is still being worked, so it is marked pending. An empty one
                // is the station asking for work.
                if (message.WorkBatch != WorkBatch.Empty)
                {
                    this.workProvider.SetPending(message.WorkBatch);
                }
                else
                {
                    this.workBatchAssignmentManager.EnsureWorkAssignment();
                }
            }
        }

        protected override void OnMessage(FinishedWorkBatchMessage message)
        {
            if (message.IsExplicitlyIntendedFor(this.Context.Details))
            {
                this.OnMessageReceivedFromStation(message.Sender);
                // The next batch size and both outcome callbacks are passed, so the cache can call
                // SetFinished or SetFailed for this report before the manager assigns the next
                // batch.
                this.stationsWorkBatchCache.SetFinishedStationWork(message.Sender, message.WorkBatchReport, message.NextWorkBatchSize,
                    this.workProvider.SetFinished, this.workProvider.SetFailed);
                this.workBatchAssignmentManager.EnsureWorkAssignment();
            }
        }

        protected override void OnMessage(ResumeFromDelayMessage message)
        {
            if (message.IsExplicitlyIntendedFor(this.Context.Details))
            {
                // Only the manager and the provider are resumed. The assigner's delay is left as
                // it is.
                this.workBatchAssignmentManager.ResumeFromDelay();
                this.workProvider.ResumeFromDelay();
            }
        }

        protected override void OnHeartbeatMessageReceived(IStationDetails fromStation)
        {
            // question station for work if unknown
            if(!this.stationsWorkBatchCache.IsKnownStation(fromStation))
            {
                // The targeted query makes the unknown station report, and that report reaches
                // SetCurrentStationWork.
                this.QueryWorkBatch(fromStation);
            }
        }

        protected void QueryWorkBatch()
        {
            this.Send(new QueryWorkBatchMessage
            {
                Sender = this.Context.Details
            });
        }

        protected void QueryWorkBatch(IStationDetails station)
        {
            // Recipients names only the queried station, so other stations do not answer this
            // query.
            this.Send(new QueryWorkBatchMessage
            {
                Sender = this.Context.Details,
                Recipients = station.AsArray()
            });
        }

        protected void SendWorkAssignment(WorkBatchAssignment assignment)
        {
            this.Send(new WorkBatchAssignmentMessage
            {
                Sender = this.Context.Details,
                Recipients = assignment.StationDetails.AsArray(),
                WorkBatch = assignment.WorkBatch
            });
        }

        protected override void OnDisposing()
        {
            // break circular dependency
            base.OnDisposing();
            // Unsubscribing before disposal drops the manager's reference to this state. The cache
            // is disposed here because each leader state gets its own from the factory.
            this.workBatchAssignmentManager.SendAssignment -= this.SendWorkAssignment;
            this.workBatchAssignmentManager.Dispose();
            this.stationsWorkBatchCache.Dispose();
        }
    }
}

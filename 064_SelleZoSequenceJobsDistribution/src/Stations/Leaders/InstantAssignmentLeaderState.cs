/*
 * Acts as leader by pushing work to stations as soon as anything changes.
 * WorkBatchAssignmentManager decides assignments from the stations' state in
 * IStationsWorkBatchCache and raises SendAssignment, which this class turns into a
 * WorkBatchAssignmentMessage for one station. Station reports, finished items, disconnects and
 * timeouts update the cache and the provider. Each of these also calls OnReassignmentTrigger,
 * which lifts the delay on both the provider and the assigner so the next assignment is not held
 * back. Messages that do not name this leader explicitly are ignored.
 */
using System.Linq;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    internal class InstantAssignmentLeaderState : LeaderState
    {
        private readonly IStationsWorkBatchCache stationsWorkBatchCache;
        private readonly WorkBatchAssignmentManager workBatchAssignmentManager;
        private readonly IWorkBatchProvider workProvider;
        private readonly IWorkBatchAssigner workBatchAssigner;

        public InstantAssignmentLeaderState(LeaderStationContext context, IFilteredNotificationService notificationService, IStationsWorkBatchCache stationsWorkBatchCache)
            : base(context, notificationService)
        {
            this.stationsWorkBatchCache = stationsWorkBatchCache;
            this.workProvider = context.WorkBatchProvider;
            this.workBatchAssigner = context.WorkBatchAssigner;
            // Assignments leave the manager only through the SendAssignment event, which is wired
            // to SendWorkAssignment. The trailing true is the one constructor argument that
            // differs from the request-driven leader state.
            this.workBatchAssignmentManager = new WorkBatchAssignmentManager(context, this.stationsWorkBatchCache, this.workBatchAssigner, this.workProvider, true);
            this.workBatchAssignmentManager.SendAssignment += this.SendWorkAssignment;
        }

        protected override void Run()
        {
            base.Run();
            // Broadcasts a query with no Recipients so stations report what they hold, then lets
            // the manager assign from what the cache already knows.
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

        /// <summary>
        /// Lifts the delay on both the provider and the assigner. It runs after each event that can
        /// free or add work, so assignment is reconsidered at once.
        /// </summary>
        private void OnReassignmentTrigger()
        {
            this.workProvider.ResumeFromDelay();
            this.workBatchAssigner.ResumeFromDelay();
        }

        protected override void OnStationDisconnected(IStationDetails station, WorkBatchReport workBatchReport)
        {
            // The callback receives the batch the disconnected station held. A report with zero
            // succeeded items fails that whole batch. A report with, say, three succeeded items
            // goes to SetFinished as a report instead.
            this.stationsWorkBatchCache.RemoveStation(station, batch =>
            {
                if(workBatchReport.SucceededItems.Any() == false)
                {
                    this.workProvider.SetFailed(batch);
                }
                else
                {
                    this.workProvider.SetFinished(workBatchReport);
                }
            });
            this.OnReassignmentTrigger();
        }

        protected override void OnStationsTimedout(System.Collections.Generic.IEnumerable<IStationDetails> stations)
        {
            // The batch of each timed-out station is passed to SetFailed, since no report exists
            // for it.
            this.stationsWorkBatchCache.RemoveStations(stations, this.workProvider.SetFailed);
            this.OnReassignmentTrigger();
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
            // Reports that do not name this leader explicitly are dropped before they touch the
            // cache.
            if (message.IsExplicitlyIntendedFor(this.Context.Details))
            {
                this.OnMessageReceivedFromStation(message.Sender);

                if(!this.stationsWorkBatchCache.SetCurrentStationWork(message.Sender, message.WorkBatch, message.NextWorkBatchSize))
                {
                    // stationsWorkBatchCache detected new station
                    return;
                }

                // here the WorkBatch could be empty only because DataSource is busy; otherwise all work might be done
                // in the latter case the assigner returns nothing, but here we want to ensure that the assigner is queried
                // because even if the cache has no work, a DataSource station may have
                this.OnReassignmentTrigger();

                // A non-empty batch is already held by the reporting station, so it is only marked
                // pending in the provider. An empty one means the station is idle and needs an
                // assignment.
                if(message.WorkBatch != WorkBatch.Empty)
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
                // The cache hands the report's finished items to the provider. Assignment is then
                // retried and the delays are lifted.
                this.stationsWorkBatchCache.SetFinishedStationWorkBatchItem(message.Sender, message.WorkBatchReport, this.workProvider.SetFinished);
                this.workBatchAssignmentManager.EnsureWorkAssignment();
                this.OnReassignmentTrigger();
            }
        }

        protected override void OnMessage(ResumeFromDelayMessage message)
        {
            if(message.IsExplicitlyIntendedFor(this.Context.Details))
            {
                // Lifts the delay on the manager as well as on the provider and the assigner.
                this.workBatchAssignmentManager.ResumeFromDelay();
                this.OnReassignmentTrigger();
            }
        }

        protected override void OnHeartbeatMessageReceived(IStationDetails fromStation)
        {
            // question station for work if unknown
            if (!this.stationsWorkBatchCache.IsKnownStation(fromStation))
            {
                // The targeted query makes the unknown station send a WorkBatchReportMessage,
                // which SetCurrentStationWork then recognises as a new station.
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
            this.Send(new QueryWorkBatchMessage
            {
                Sender = this.Context.Details,
                Recipients = station.AsArray()
            });
        }

        protected void SendWorkAssignment(WorkBatchAssignment assignment)
        {
            // Recipients holds only the assigned station, so that station's
            // IsExplicitlyIntendedFor check accepts the assignment.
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
            // is disposed here because the factory creates a new one for each leader state.
            this.workBatchAssignmentManager.SendAssignment -= this.SendWorkAssignment;
            this.workBatchAssignmentManager.Dispose();
            this.stationsWorkBatchCache.Dispose();
        }
    }
}

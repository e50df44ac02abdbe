/*
 * Records, for the leader, what work each station holds, behind one ReaderWriterLockSlim.
 * allStationsAssignment maps every known station to its current batch, with WorkBatch.Empty
 * meaning idle. unassignedStations holds idle stations together with the next batch size they
 * asked for. Readers get list copies, and writers update both dictionaries inside the same write
 * lock. Station reports come in through SetCurrentStationWork and the two SetFinished methods,
 * assignments through AssignWorkToStation, and removals through RemoveStations, which hands any
 * outstanding batch back to the caller. The StationUnassigned and StationRemoved events report
 * those changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using SelleZo.Sequence.Logging;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    internal class StationsWorkBatchCache : IStationsWorkBatchCache, IStationsWorkBatchCacheReader, IStationsWorkBatchCacheWriter, IDisposable
    {
        #region Fields

        /// <summary>
        /// Keyed with the supplied comparer, so that comparer, not object reference, decides which
        /// details count as the same station.
        /// </summary>
        private readonly Dictionary<IStationDetails, AssignedStationDetails> allStationsAssignment;

        /// <summary>
        /// Idle stations only, each with the batch size it asked for next.
        /// </summary>
        private readonly Dictionary<IStationDetails, UnassignedStationDetails> unassignedStations;

        private readonly ReaderWriterLockSlim locker;

        private readonly ILogger logger;

        #endregion Fields

        #region Constructors

        public StationsWorkBatchCache(ILogger logger, IStationDetailsComparer stationDetailsComparer)
        {
            this.logger = logger;
            // Recursion is allowed, so a delegate run under the lock, including the callbacks
            // passed to the Set methods and to LockRead, can call back into this cache's accessors
            // on the same thread.
            this.locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            this.allStationsAssignment = new Dictionary<IStationDetails, AssignedStationDetails>(stationDetailsComparer);
            this.unassignedStations = new Dictionary<IStationDetails, UnassignedStationDetails>(stationDetailsComparer);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Each property copies its values under a read lock and returns the copy, so callers can
        /// enumerate it after the lock is released while writers keep changing the cache.
        /// </summary>
        public IReadOnlyCollection<IStationDetails> AllStations => this.locker.Read(() => this.allStationsAssignment.Keys.ToList().AsReadOnly());

        public IReadOnlyCollection<AssignedStationDetails> AssignedStations => this.locker.Read(() => this.allStationsAssignment.Values.ToList().AsReadOnly());

        public IReadOnlyCollection<UnassignedStationDetails> UnassignedStations => this.locker.Read(() => this.unassignedStations.Values.ToList().AsReadOnly());

        /// <summary>
        /// Runs several reads under one read lock, so the caller sees one consistent view.
        /// </summary>
        public void LockRead(Action readAction)
        {
            this.locker.Read(readAction);
        }

        public bool IsKnownStation(IStationDetails station)
        {
            return this.locker.Read(() => this.allStationsAssignment.ContainsKey(station));
        }

        public bool IsStationAssigned(IStationDetails station)
        {
            return this.locker.Read(() =>
            {
                AssignedStationDetails status;
                // A known station holding WorkBatch.Empty counts as unassigned, the same as an
                // unknown station.
                return this.allStationsAssignment.TryGetValue(station, out status) && status.WorkBatch != WorkBatch.Empty;
            });
        }

        public bool IsStationUnassigned(IStationDetails station)
        {
            return this.locker.Read(() =>
            {
                return this.unassignedStations.ContainsKey(station);
            });
        }

        public AssignedStationDetails GetAssignedStation(IStationDetails station)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown station, so
            // callers check IsKnownStation first.
            return this.locker.Read(() => this.allStationsAssignment[station]);
        }

        public UnassignedStationDetails GetUnassignedStation(IStationDetails station)
        {
            // Throws KeyNotFoundException if the station is not idle; IsStationUnassigned is the
            // matching check.
            return this.locker.Read(() => this.unassignedStations[station]);
        }

        public bool AssignWorkToStation(WorkBatchAssignment workBatchAssignment, bool allowOverride)
        {
            var result = true;
            this.locker.Write(() =>
            {
                var stationDetails = workBatchAssignment.StationDetails;
                var workBatch = workBatchAssignment.WorkBatch;

                AssignedStationDetails status;
                // The batch is written when override is allowed, when the station is unknown, or
                // when it is idle. For example, a station already busy with batch A and
                // allowOverride false keeps A, and the call returns false.
                if (allowOverride || !this.allStationsAssignment.TryGetValue(stationDetails, out status) || status.WorkBatch == WorkBatch.Empty)
                {
                    this.allStationsAssignment[stationDetails] = new AssignedStationDetails(stationDetails, workBatch);
                    this.unassignedStations.Remove(stationDetails);
                }
                else
                {
                    if (this.logger.IsInformationEnabled())
                    {
                        this.logger.Information($"Ignoring work batch assignment for station {stationDetails.Id}, because it is already marked as busy.");
                    }

                    result = false;
                }
            });

            return result;
        }

        public bool SetCurrentStationWork(IStationDetails station, WorkBatch workBatch, int nextWorkBatchSize)
        {
            bool isNewReport = true;

            // The comparison runs under an upgradable read lock, and the write lock is taken only
            // when the report differs. A repeated identical report therefore costs only a read and
            // returns false.
            this.locker.ReadUpgradable(
                () =>
                {
                    AssignedStationDetails status;
                    if (this.allStationsAssignment.TryGetValue(station, out status) && workBatch == status.WorkBatch)
                    {
                        isNewReport = false;
                    }
                    else
                    {
                        this.locker.Write(() =>
                        {
                            this.allStationsAssignment[station] = new AssignedStationDetails(station, workBatch);
                            // Reporting Empty marks the station idle with the requested next size;
                            // any real batch takes it out of the idle set.
                            if (workBatch == WorkBatch.Empty)
                            {
                                this.unassignedStations.Add(station, new UnassignedStationDetails(station, nextWorkBatchSize));
                            }
                            else
                            {
                                this.unassignedStations.Remove(station);
                            }
                        });
                    }

                });

            return isNewReport;
        }

        public void SetFinishedStationWork(IStationDetails station, WorkBatchReport workBatchReport, int nextWorkBatchSize, Action<WorkBatchReport> handleWorkBatchFinished, Action<WorkBatch> handleWorkBatchFailed)
        {
            // Built before the lock is taken, so the same instance is stored and then passed to
            // StationUnassigned.
            var unassignedStationDetails = new UnassignedStationDetails(station, nextWorkBatchSize);

            this.locker.Write(() =>
            {
                bool isKnownStation = false;
                WorkBatch cachedWorkBatch = WorkBatch.Empty;
                AssignedStationDetails status;
                if (this.allStationsAssignment.TryGetValue(station, out status))
                {
                    cachedWorkBatch = status.WorkBatch;
                    isKnownStation = true;
                }

                // The station is reset to idle whatever was cached, even if it was never seen
                // before, and the finished callback runs while the write lock is still held.
                this.allStationsAssignment[station] = new AssignedStationDetails(station, WorkBatch.Empty);
                this.unassignedStations[station] = unassignedStationDetails;
                handleWorkBatchFinished(workBatchReport);

                // An unknown station, or a cached batch that differs from the report, is only
                // logged; the station has already been reset to idle either way.
                if (!isKnownStation)
                {
                    if (this.logger.IsWarningEnabled())
                    {
                        this.logger.Warning($"Unknown station '{station.Id}' sent FinishedWorkBatchMessage");
                    }
                }
                else if (cachedWorkBatch != WorkBatch.Empty && workBatchReport != cachedWorkBatch && this.logger.IsWarningEnabled())
                {
                    this.logger.Warning($"Cached work batch '{cachedWorkBatch.Id}' is different from reported work batch '{workBatchReport.WorkBatch.Id}' from station '{station.Id}'");
                }
            });

            // Raised after the write lock is released, unlike the event in
            // SetFinishedStationWorkBatchItem, which fires inside it.
            this.StationUnassigned?.Invoke(unassignedStationDetails);
        }

        public void SetFinishedStationWorkBatchItem(IStationDetails station, WorkBatchReport workBatchReport, Action<WorkBatchReport> handleWorkFinished)
        {
            this.locker.Write(() =>
            {
                // With these defaults, an unknown station ends up idle with nothing remaining.
                WorkBatch cachedWorkBatch = WorkBatch.Empty;
                ICollection<WorkBatchItem> reportedFinishedItems = new WorkBatchItem[0];
                AssignedStationDetails status;
                if (this.allStationsAssignment.TryGetValue(station, out status))
                {
                    // Calculate remaining items
                    reportedFinishedItems = status.WorkBatch.RemovedItems.Except(workBatchReport.SucceededItems).ToList();
                    var currentWorkBatch = status.WorkBatch;
                    // Example: AddedItems {a,b,c} and SucceededItems {a} leave {b,c}, so the
                    // cached batch keeps its Id and Timestamp with AddedItems {b,c}. If all three
                    // succeeded, the cached batch stays Empty.
                    if (currentWorkBatch.AddedItems.Except(workBatchReport.SucceededItems).Count() > 0)
                    {
                        cachedWorkBatch = new WorkBatch
                        {
                            Id = currentWorkBatch.Id,
                            Timestamp = currentWorkBatch.Timestamp,
                            AddedItems = (WorkBatchItemsCollection)currentWorkBatch.AddedItems.Except(workBatchReport.SucceededItems).ToList(),
                            RemovedItems = (WorkBatchItemsCollection)reportedFinishedItems.ToList(),
                        };
                    }
                }

                this.allStationsAssignment[station] = new AssignedStationDetails(station, cachedWorkBatch);
                handleWorkFinished(workBatchReport);
                // The station stays busy if anything is left in either list. Otherwise it becomes
                // idle with -1 as its next size, and StationUnassigned fires while the write lock
                // is held.
                if (cachedWorkBatch != WorkBatch.Empty || reportedFinishedItems.Count > 0)
                {
                    this.unassignedStations.Remove(station);
                }
                else
                {
                    this.unassignedStations[station] = new UnassignedStationDetails(station, -1);
                    this.StationUnassigned?.Invoke(new UnassignedStationDetails(station, -1));
                }
            });
        }

        public void RemoveStation(IStationDetails station, Action<WorkBatch> handleWorkBatch)
        {
            this.RemoveStations(new[] { station }, handleWorkBatch);
        }

        public void RemoveStations(IEnumerable<IStationDetails> stations, Action<WorkBatch> handleWorkBatch)
        {
            this.locker.Write(() =>
            {
                foreach (var station in stations)
                {
                    AssignedStationDetails status;
                    if (this.allStationsAssignment.TryGetValue(station, out status))
                    {
                        // An outstanding batch is passed to handleWorkBatch before the entry is
                        // dropped, so the caller receives the work that station still held.
                        if (status.WorkBatch != WorkBatch.Empty)
                        {
                            handleWorkBatch(status.WorkBatch);
                        }
                        this.allStationsAssignment.Remove(station);
                    }
                    this.unassignedStations.Remove(station);
                    // StationRemoved fires for each station passed in, including ones that were
                    // not in the cache, while the write lock is held.
                    this.StationRemoved?.Invoke(station);
                }
            });
        }

        #endregion Public Methods

        #region IDisposable Section

        private bool isDisposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    // Briefly taking the write lock waits for any reader or writer already in
                    // progress. A SynchronizationLockException from Dispose, which is thrown when
                    // the lock is still held, is swallowed.
                    this.locker.Write(() => { });
                    try
                    {
                        this.locker.Dispose();
                    }
                    catch (SynchronizationLockException)
                    {
                    }
                }

                this.isDisposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        public event Action<UnassignedStationDetails> StationUnassigned;

        public event Action<IStationDetails> StationRemoved;

        #endregion IDisposable Section
    }
}

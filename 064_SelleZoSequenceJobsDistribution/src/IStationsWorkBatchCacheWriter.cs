using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Provides methods to write work batches to each station.
    /// </summary>
    internal interface IStationsWorkBatchCacheWriter
    {
        /// <summary>
        /// Assigns the work to station.
        /// </summary>
        /// <param name="workBatchAssignment">The work assignment.</param>
        /// <param name="allowOverride">if set to <c>true</c> [allow override].</param>
        /// <returns></returns>
        bool AssignWorkToStation(WorkBatchAssignment workBatchAssignment, bool allowOverride);

        /// <summary>
        /// Sets the station work.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <param name="workBatch">The work.</param>
        /// <param name="nextWorkBatchSize">Size of the next work collecion to request.</param>
        bool SetCurrentStationWork(IStationDetails station, WorkBatch workBatch, int nextWorkBatchSize);

        /// <summary>
        /// Sets the work as completed.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <param name="workBatchReport">The work execution report.</param>
        /// <param name="nextWorkBatchSize">Size of the next work collecion to request.</param>
        /// <param name="handleWorkBatchFinished">Executes will work is finished.</param>
        /// <param name="handleWorkBatchFailed">Executes when work has failed.</param>
        void SetFinishedStationWork(IStationDetails station, WorkBatchReport workBatchReport, int nextWorkBatchSize, Action<WorkBatchReport> handleWorkBatchFinished, Action<WorkBatch> handleWorkBatchFailed);

        /// <summary>
        /// Sets the finished station work batch item.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <param name="workBatchReport">The work execution report.</param>
        /// <param name="handleWorkFinished">Executes when work item is finished.</param>
        void SetFinishedStationWorkBatchItem(IStationDetails station, WorkBatchReport workBatchReport, Action<WorkBatchReport> handleWorkFinished);

        /// <summary>
        /// Removes the station.
        /// </summary>
        /// <param name="station">The station.</param>
        /// <param name="handleWorkBatch">The handle work.</param>
        void RemoveStation(IStationDetails station, Action<WorkBatch> handleWorkBatch);

        /// <summary>
        /// Removes the stations.
        /// </summary>
        /// <param name="stations">The stations.</param>
        /// <param name="handleWorkBatch">The handle work.</param>
        void RemoveStations(IEnumerable<IStationDetails> stations, Action<WorkBatch> handleWorkBatch);
    }
}

/*
 * Reports the state of a directory synchronization service together with the start and end times
 * of its last sync, both nullable. All values are fixed at construction.
 */
using System;

namespace SelleZo.Sequence.Administration.ActiveDirectory
{
    public class ActiveDirectoryServiceStatus
    {
        /// <summary>
        /// The parameterless form reports Stopped and leaves both dates null.
        /// </summary>
        public ActiveDirectoryServiceStatus() { State = ServiceState.Stopped; }

        public ActiveDirectoryServiceStatus(ServiceState state, DateTimeOffset? lastSyncStartDate, DateTimeOffset? lastSyncEndDate)
        {
            State = state;
            LastSyncStartDate = lastSyncStartDate;
            LastSyncEndDate = lastSyncEndDate;
        }

        public ServiceState State { get; private set; }
        public DateTimeOffset? LastSyncStartDate { get; private set; }
        public DateTimeOffset? LastSyncEndDate { get; private set; }
    }
}

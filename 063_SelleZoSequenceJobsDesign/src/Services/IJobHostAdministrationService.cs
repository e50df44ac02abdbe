using System;
using System.Collections.Generic;
using SelleZo.Sequence.Jobs.Management;

namespace SelleZo.Sequence.Jobs.Design.Services
{
    /// <summary>
    /// Administers job hosts: lists their configurations, starts and stops them by id, and filters
    /// them by supported command.
    /// </summary>
    public interface IJobHostAdministrationService
    {
        /// <summary>
        /// Returns the configuration of each known job host.
        /// </summary>
        IEnumerable<JobHostConfiguration> GetJobHosts();

        /// <summary>
        /// Starts the job host.
        /// </summary>
        /// <param name="jobHostId">The job host id.</param>
        void StartJobHost(string jobHostId);

        /// <summary>
        /// Stops the job host.
        /// </summary>
        /// <param name="jobHostId">The job host id.</param>
        void StopJobHost(string jobHostId);

        /// <summary>
        /// Gets the job hosts with a specific command type.
        /// </summary>
        /// <param name="type">Type command.</param>
        IEnumerable<JobHostConfiguration> GetJobHostsWithCommandType(Type type);
    }
}

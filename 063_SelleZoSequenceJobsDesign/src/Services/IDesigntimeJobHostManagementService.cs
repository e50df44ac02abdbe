using System;
using System.Collections.Generic;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Jobs.Management;

namespace SelleZo.Sequence.Jobs.Design.Services
{
    /// <summary>
    /// Provides the methods that gives access to a job host runtime properties.
    /// </summary>
    public interface IDesigntimeJobHostManagementService
    {
        /// <summary>
        /// Gets the job host context.
        /// </summary>
        /// <value>
        /// The job host context.
        /// </value>
        JobHostContext Host { get; }

        /// <summary>
        /// Gets the job host component.
        /// </summary>
        T GetComponent<T>() where T : JobHostComponent;

        /// <summary>
        /// Creates the job management service by job host id.
        /// </summary>
        /// <param name="jobHostId">The job host id.</param>
        JobManagementServiceClient CreateJobManagementService(string jobHostId);

        /// <summary>
        /// Creates the job management service by job host name.
        /// </summary>
        /// <param name="jobHostName">The job host name.</param>
        JobManagementServiceClient CreateJobManagementServiceByName(string jobHostName);

        /// <summary>
        /// Enables this job.
        /// </summary>
        void EnableJob(Guid jobId);

        /// <summary>
        /// Disables this job.
        /// </summary>
        void DisableJob(Guid jobId);

        /// <summary>
        /// The job definition members mirror the data provider contract but work with JobDefinition
        /// rather than JobDefinitionMetadata.
        /// </summary>
        void AddJobDefinition(JobDefinition jobDefinition);

        void DeleteJobDefinition(Guid jobId);

        /// <summary>
        /// A job can be looked up either by its Guid id or by its name.
        /// </summary>
        JobDefinition GetJobDefinition(Guid jobId);

        JobDefinition GetJobDefinition(string name);

        IList<JobDefinition> GetJobDefinitions();

        /// <summary>
        /// Filters the definitions to those assigned to the named job host.
        /// </summary>
        IList<JobDefinition> GetJobDefinitions(string jobHostName);

        /// <summary>
        /// Expects a definition that already exists, identified in the same way as for lookups.
        /// </summary>
        void UpdateJobDefinition(JobDefinition jobDefinition);
    }
}

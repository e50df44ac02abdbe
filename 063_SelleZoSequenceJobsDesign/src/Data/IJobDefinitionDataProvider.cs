/*
 * Declares the storage contract for job definition metadata: add, update and delete definitions,
 * and look them up by id, by name, or as a list.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Jobs.Design.Data
{
    internal interface IJobDefinitionDataProvider : IDataProvider
    {
        void AddJobDefinition(JobDefinitionMetadata jobDefinition);

        void DeleteJobDefinition(Guid jobId);

        JobDefinitionMetadata GetJobDefinition(Guid jobId);

        JobDefinitionMetadata GetJobDefinition(string name);

        IList<JobDefinitionMetadata> GetJobDefinitions();

        /// <summary>
        /// An overload of the list lookup that takes a job host name.
        /// </summary>
        IList<JobDefinitionMetadata> GetJobDefinitions(string jobHostName);

        void UpdateJobDefinition(JobDefinitionMetadata jobDefinition);
    }
}

/*
 * Wraps an IJobDefinitionDataProvider so that callers work with JobDefinition objects while the
 * provider works with metadata records. On each call it builds a JobDefinitionSerializer from the
 * context's registered commands and converts in one direction or the other. List reads leave out
 * entries that fail to convert, single reads pass such failures on, and deletion goes to the
 * provider without any conversion.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.Design;
using SelleZo.Sequence.Jobs.Design.Data;

namespace SelleZo.Sequence.Jobs.Design.Data
{
    internal sealed class JobDefinitionStore
    {
        private readonly IJobDefinitionDataProvider dataProvider;
        private readonly JobHostContext context;

        internal JobDefinitionStore(IJobDefinitionDataProvider innerStore, JobHostContext context)
        {
            this.dataProvider = innerStore;
            this.context = context;
        }

        /// <summary>
        /// Each metadata record is converted on its own; a record whose XML fails to deserialize is
        /// left out, so the result can hold fewer items than the provider returned.
        /// </summary>
        public IList<JobDefinition> GetJobDefinitions()
        {
            List<JobDefinition> jobs = new List<JobDefinition>();

            IList<JobDefinitionMetadata> metadataList = this.dataProvider.GetJobDefinitions();
            var serializer = new JobDefinitionSerializer(this.context.RegisteredCommands);

            foreach (var metadata in metadataList)
            {
                try
                {
                    JobDefinition item = serializer.DeserializeJobDefinitionGraph(metadata);
                    jobs.Add(item);
                }
                catch (Exception)
                {
                }
            }

            return jobs;
        }

        /// <summary>
        /// Same as the parameterless overload, except that the provider filters by host name; the
        /// rule that unreadable records are left out applies here as well.
        /// </summary>
        public IList<JobDefinition> GetJobDefinitions(string jobHostName)
        {
            List<JobDefinition> jobs = new List<JobDefinition>();

            IList<JobDefinitionMetadata> metadataList = this.dataProvider.GetJobDefinitions(jobHostName);
            var serializer = new JobDefinitionSerializer(this.context.RegisteredCommands);

            foreach (var metadata in metadataList)
            {
                try
                {
                    JobDefinition item = serializer.DeserializeJobDefinitionGraph(metadata);
                    jobs.Add(item);
                }
                catch (Exception)
                {
                }
            }

            return jobs;
        }

        /// <summary>
        /// Returns null when the provider has no record for the id; conversion errors on a found
        /// record are not caught.
        /// </summary>
        public JobDefinition GetJobDefinition(Guid jobId)
        {
            JobDefinitionMetadata metadata = this.dataProvider.GetJobDefinition(jobId);

            if (metadata != null)
            {
                var serializer = new JobDefinitionSerializer(this.context.RegisteredCommands);
                return serializer.DeserializeJobDefinitionGraph(metadata);
            }
            return null;
        }

        /// <summary>
        /// Lookup by name; otherwise behaves exactly like the Guid overload.
        /// </summary>
        public JobDefinition GetJobDefinition(string name)
        {
            JobDefinitionMetadata metadata = this.dataProvider.GetJobDefinition(name);

            if (metadata != null)
            {
                var serializer = new JobDefinitionSerializer(this.context.RegisteredCommands);
                return serializer.DeserializeJobDefinitionGraph(metadata);
            }
            return null;
        }

        /// <summary>
        /// The whole definition graph is serialized first, so an unregistered command type throws
        /// before the provider is called.
        /// </summary>
        public void AddJobDefinition(JobDefinition job)
        {
            var serializer = new JobDefinitionSerializer(this.context.RegisteredCommands);
            this.dataProvider.AddJobDefinition(serializer.SerializeJobDefinitionGraph(job));
        }

        public void UpdateJobDefinition(JobDefinition job)
        {
            var serializer = new JobDefinitionSerializer(this.context.RegisteredCommands);
            this.dataProvider.UpdateJobDefinition(serializer.SerializeJobDefinitionGraph(job));
        }

        /// <summary>
        /// Only the id goes to the provider; no serializer is needed to delete.
        /// </summary>
        public void DeleteJobDefinition(Guid jobId)
        {
            this.dataProvider.DeleteJobDefinition(jobId);
        }
    }
}

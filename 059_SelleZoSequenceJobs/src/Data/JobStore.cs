/*
 * Loads the jobs assigned to this host from the data provider and turns each stored record into a
 * JobMetadata. The job definition is rebuilt from three XML fragments: settings, command and
 * trigger. The nested JobDefinitionSerializer owns one DataContractSerializer per fragment. Its
 * command serializer knows the command types registered with the host's handler factories, and its
 * trigger serializer knows a fixed list of trigger types. Reads block on the provider's
 * asynchronous calls. A record whose XML can't be deserialized still yields metadata with its run
 * history, only without a definition, and the failure is traced.
 */
namespace SelleZo.Sequence.Jobs.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using SelleZo.Sequence.Jobs.Diagnostics;
    using SelleZo.Sequence.MBus.JobManagement;
    using SelleZo.Sequence.Jobs.Utility;

    internal sealed class JobStore
    {
        private readonly IJobHostDataProvider dataProvider; 
        private readonly JobHostContext hostContext;

        internal JobStore(JobHostContext hostContext, IJobHostDataProvider dataProvider)
        {
            this.hostContext = hostContext;
            this.dataProvider = dataProvider;
        }

        /// <summary>
        /// Gets all jobs from the store.
        /// </summary>
        internal IList<JobMetadata> GetJobs()
        {
            List<JobMetadata> list = new List<JobMetadata>();
            // NOTE: We wait for this async operations to complete 
            // because the public contract have no async API.
            IEnumerable<JobData> jobs = this.dataProvider
                .GetJobsAsync(this.hostContext.Name)
                .GetAwaiter()
                .GetResult();
            // A serializer is built on each call, so it uses the command types registered at that
            // moment, and it is shared by every record in this call.
            JobDefinitionSerializer serializer = new JobDefinitionSerializer(hostContext.HandlerFactories.RegisteredCommands);
            foreach (JobData jobData in jobs)
            {
                list.Add(CreateJobMetadata(jobData, serializer));
            }
            return list;
        }

        /// <summary>
        /// Returns null when the provider returns no record for this host, because
        /// CreateJobMetadata passes null through. GetJobWithCheck turns that null into an
        /// exception.
        /// </summary>
        internal JobMetadata GetJob(Guid jobId)
        {
            JobData data = this.dataProvider
                .GetJobAsync(jobId, this.hostContext.Name)
                .GetAwaiter()
                .GetResult();

            JobDefinitionSerializer serializer = new JobDefinitionSerializer(hostContext.HandlerFactories.RegisteredCommands);
            return CreateJobMetadata(data, serializer);
        }

        /// <summary>
        /// Creates a <see cref="JobMetadata"/> object from the specified <see cref="JobData"/>.
        /// </summary>
        /// <param name="jobData">The job data.</param>
        /// <returns>The job metadata container object.</returns>
        private static JobMetadata CreateJobMetadata(JobData jobData, JobDefinitionSerializer serializer)
        {
            // A null input gives a null result rather than an empty metadata object, which lets
            // callers detect a missing job.
            if (jobData == null)
            {
                return null;
            }
            JobMetadata job = new JobMetadata();
            job.Id = jobData.Id;
            job.UpdatedAt = jobData.UpdatedAt;
            job.LastRunTime = jobData.LastRunTime;
            job.LastRunResult = jobData.LastRunResult;
            job.LastRunDuration = jobData.LastRunDuration;
            job.LastRunError = jobData.LastRunError;
            // Any exception from deserialization, including one caused by a null XML fragment, is
            // traced and swallowed. Definition then stays at whatever JobMetadata starts with,
            // while the history fields set above are still returned.
            try
            {
                job.Definition = serializer.Deserialize(jobData);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Trace.JobStoreFailedToDeserializeJobDefinition(jobData.Id, ex);
            }
            return job;
        }

        /// <summary>
        /// Converts between a JobData record and a JobDefinition. Settings travel as a private
        /// Settings data contract, and command and trigger as their own polymorphic graphs. Known
        /// types must be passed to the serializers for them to accept subclasses.
        /// </summary>
        private class JobDefinitionSerializer
        {
            /// <summary>
            /// This list is static and shared by every serializer instance, so a trigger subclass
            /// missing from it can be neither read nor written.
            /// </summary>
            private static readonly IEnumerable<Type> triggerTypes = InitializeTriggerTypes();
            private readonly DataContractSerializer commandSerializer;
            private readonly DataContractSerializer settingsSerializer;
            private readonly DataContractSerializer triggerSerializer;

            internal JobDefinitionSerializer(IEnumerable<Type> commandTypes)
            {
                // The command graph accepts only the command types passed in, so stored XML naming
                // an unregistered command subclass makes ReadObject throw.
                commandSerializer = new DataContractSerializer(typeof (Command), commandTypes);
                settingsSerializer = new DataContractSerializer(typeof (JobDefinitionSettings));
                triggerSerializer = new DataContractSerializer(typeof (Trigger), triggerTypes);
            }

            /// <summary>
            /// Copies the identity and descriptive fields straight across, then fills settings,
            /// command and trigger in that order. An exception in any step aborts the whole call.
            /// </summary>
            internal JobDefinition Deserialize(JobData metatdata)
            {
                JobDefinition jobDefinition = new JobDefinition();
                jobDefinition.Id = metatdata.Id;
                jobDefinition.Name = metatdata.Name;
                jobDefinition.HostGroupName = metatdata.HostGroupName;
                jobDefinition.HostName = metatdata.HostName;
                jobDefinition.Description = metatdata.Description;
                DeserializeSettings(metatdata, jobDefinition);
                DeserializeCommand(metatdata, jobDefinition);
                DeserializeTrigger(metatdata, jobDefinition);
                return jobDefinition;
            }

            /// <summary>
            /// Copies Id, Name and Description, then writes settings, command and trigger each as
            /// an XML string.
            /// </summary>
            internal JobData Serialize(JobDefinition jobDefinition)
            {
                JobData data = new JobData();
                data.Id = jobDefinition.Id;
                data.Name = jobDefinition.Name;
                data.Description = jobDefinition.Description;
                SerializeSettings(jobDefinition, data);
                SerializeCommand(jobDefinition, data);
                SerializeTrigger(jobDefinition, data);
                return data;
            }

            private void SerializeTrigger(JobDefinition jobDefinition, JobData metadata)
            {
                Stream stream = null;
                try
                {
                    stream = new MemoryStream();
                    triggerSerializer.WriteObject(stream, jobDefinition.Trigger);
                    // WriteObject leaves the position at the end of the stream, so it must be
                    // rewound; without this ReadToEnd would return an empty string.
                    stream.Seek(0, SeekOrigin.Begin);
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // The reader now owns the memory stream and disposes it along with itself.
                        // The local is nulled so the finally block won't dispose it a second time;
                        // that block disposes the stream only if WriteObject or Seek failed before
                        // the reader existed.
                        stream = null;
                        metadata.TriggerXml = reader.ReadToEnd();
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                        stream = null;
                    }
                }
            }

            private void SerializeCommand(JobDefinition jobDefinition, JobData metadata)
            {
                Stream stream = null;
                try
                {
                    stream = new MemoryStream();
                    commandSerializer.WriteObject(stream, jobDefinition.Command);
                    stream.Seek(0, SeekOrigin.Begin);
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // Same hand-off of stream ownership to the reader as in SerializeTrigger.
                        stream = null;
                        metadata.CommandXml = reader.ReadToEnd();
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                        stream = null;
                    }
                }
            }

            private void SerializeSettings(JobDefinition jobDefinition, JobData metadata)
            {
                Stream stream = null;
                try
                {
                    stream = new MemoryStream();
                    // Only the six fields below are copied into the contract. CreatedAt is not set
                    // here, so it serializes as DateTime's default value.
                    JobDefinitionSettings settings = new JobDefinitionSettings();
                    settings.Enabled = jobDefinition.Enabled;
                    settings.ExecutionTimeLimit = jobDefinition.ExecutionTimeLimit;
                    settings.InstanceStartMode = jobDefinition.InstanceStartMode;
                    settings.IsHidden = jobDefinition.IsHidden;
                    settings.ThreadMode = jobDefinition.ThreadMode;
                    settings.Priority = jobDefinition.Priority;
                    settingsSerializer.WriteObject(stream, settings);
                    stream.Seek(0, SeekOrigin.Begin);
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // Same hand-off of stream ownership to the reader as in SerializeTrigger.
                        stream = null;
                        metadata.SettingsXml = reader.ReadToEnd();
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                        stream = null;
                    }
                }
            }

            private void DeserializeTrigger(JobData metatdata, JobDefinition jobDefinition)
            {
                Stream stream = null;
                try
                {
                    // The XML string is encoded as UTF-8 bytes for the serializer. A null
                    // TriggerXml throws here, and CreateJobMetadata catches that exception.
                    stream = new MemoryStream(Encoding.UTF8.GetBytes(metatdata.TriggerXml));
                    jobDefinition.Trigger = (Trigger) triggerSerializer.ReadObject(stream);
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }
                }
            }

            private void DeserializeCommand(JobData metatdata, JobDefinition jobDefinition)
            {
                Stream stream = null;
                try
                {
                    // A null or malformed CommandXml throws here or in ReadObject, leaving Command
                    // unset.
                    stream = new MemoryStream(Encoding.UTF8.GetBytes(metatdata.CommandXml));
                    jobDefinition.Command = (Command) commandSerializer.ReadObject(stream);
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }
                }
            }

            private void DeserializeSettings(JobData metatdata, JobDefinition jobDefinition)
            {
                Stream stream = null;
                try
                {
                    // A null or malformed SettingsXml throws before any setting is applied to the
                    // definition.
                    stream = new MemoryStream(Encoding.UTF8.GetBytes(metatdata.SettingsXml));
                    JobDefinitionSettings settings = (JobDefinitionSettings) settingsSerializer.ReadObject(stream);
                    jobDefinition.InstanceStartMode = settings.InstanceStartMode;
                    jobDefinition.Enabled = settings.Enabled;
                    jobDefinition.ExecutionTimeLimit = settings.ExecutionTimeLimit;
                    jobDefinition.IsHidden = settings.IsHidden;
                    jobDefinition.ThreadMode = settings.ThreadMode;
                    jobDefinition.Priority = settings.Priority;

                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }
                }
            }

            private static IEnumerable<Type> InitializeTriggerTypes()
            {
                return new[]
                           {
                               typeof (TimeTrigger),
                               typeof (DailyTrigger),
                               typeof (StartTrigger),
                               typeof (MonthlyDOWTrigger),
                               typeof (MonthlyTrigger),
                               typeof (WeeklyTrigger)
                           };
            }

            /// <summary>
            /// The data contract name is Settings in a fixed namespace. Stored settings XML must
            /// match both to deserialize, so renaming either makes existing records unreadable.
            /// </summary>
            [DataContract(Name = "Settings", Namespace = "http://schemas.vendor.example/sequence/jobs/2014/12")]
            private class JobDefinitionSettings
            {
                [DataMember]
                public JobInstanceStartMode InstanceStartMode { get; set; }

                [DataMember]
                public bool Enabled { get; set; }

                [DataMember]
                public TimeSpan ExecutionTimeLimit { get; set; }

                [DataMember]
                public DateTime CreatedAt { get; set; }

                [DataMember]
                public bool IsHidden { get; set; }

                [DataMember]
                public JobThreadMode ThreadMode { get; set; }

                [DataMember]
                public JobPriority Priority { get; set; }
            }
        }
    }
}

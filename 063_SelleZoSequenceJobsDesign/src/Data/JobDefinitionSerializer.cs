/*
 * Converts a JobDefinition to and from the flat metadata record. Plain fields are copied one to
 * one. Settings, command and trigger each go through their own DataContractSerializer: writing
 * goes into a MemoryStream that is read back as a string, and reading turns the stored string into
 * UTF-8 bytes for ReadObject. Both directions handle the parts in the same order: settings, then
 * command, then trigger. The command serializer's known types come from the caller, while the
 * trigger types are a fixed list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace SelleZo.Sequence.Jobs.Design.Data
{
    internal class JobDefinitionSerializer
    {
        /// <summary>
        /// Private contract for the settings part; DataContractSerializer checks the root element
        /// name and namespace on read, so changing Name or Namespace here makes SettingsXml stored
        /// earlier unreadable.
        /// </summary>
        [DataContract(Name = "Settings", Namespace = "http://schemas.sellezo.example/sequence/jobs/2014/12")]
        class JobDefinitionSettings
        {
            [DataMember]
            public Boolean Enabled { get; set; }
            [DataMember]
            public DateTime CreatedAt { get; set; }
            [DataMember]
            public Boolean IsHidden { get; set; }
            [DataMember]
            public JobThreadMode ThreadMode { get; set; }
            [DataMember]
            public JobPriority Priority { get; set; }
            [DataMember]
            public JobInstanceStartMode InstanceStartMode { get; set; }
            [DataMember]
            public TimeSpan ExecutionTimeLimit { get; set; }
        }

        /// <summary>
        /// The concrete Trigger subclasses the trigger serializer accepts; a trigger of any other
        /// runtime type makes WriteObject or ReadObject throw, so a new trigger class has to be
        /// added to this list.
        /// </summary>
        private static IEnumerable<Type> InitializeTriggerTypes()
        {
            return new Type[] 
            {
                typeof(TimeTrigger),
                typeof(DailyTrigger),
                typeof(StartTrigger),
                typeof(MonthlyDOWTrigger),
                typeof(MonthlyTrigger),
                typeof(WeeklyTrigger)
            };
        }

        /// <summary>
        /// Static, so it is built once and shared by every serializer instance; the list never
        /// changes after that.
        /// </summary>
        private static readonly IEnumerable<Type> triggerTypes = InitializeTriggerTypes();
        private readonly DataContractSerializer commandSerializer;
        private readonly DataContractSerializer settingsSerializer;
        private readonly DataContractSerializer triggerSerializer;

        /// <summary>
        /// commandTypes become the known types of the Command serializer, so only commands whose
        /// runtime type appears in this sequence can be written or read back.
        /// </summary>
        public JobDefinitionSerializer(IEnumerable<Type> commandTypes)
        {
            this.commandSerializer = new DataContractSerializer(typeof(SelleZo.Sequence.Jobs.Command), commandTypes);
            this.settingsSerializer = new DataContractSerializer(typeof(JobDefinitionSettings));
            this.triggerSerializer = new DataContractSerializer(typeof(Trigger), triggerTypes);
        }
        
        /// <summary>
        /// Fills a new JobDefinition from the metadata. An exception from any of the three XML
        /// steps propagates to the caller. A null XML string makes Encoding.GetBytes throw
        /// ArgumentNullException before the serializer is reached.
        /// </summary>
        public JobDefinition DeserializeJobDefinitionGraph(JobDefinitionMetadata metatdata)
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
        /// Mirror of DeserializeJobDefinitionGraph: it copies the same plain fields and writes the
        /// same three XML parts in the same order.
        /// </summary>
        public JobDefinitionMetadata SerializeJobDefinitionGraph(JobDefinition jobDefinition)
        {
            JobDefinitionMetadata metadata = new JobDefinitionMetadata();
            metadata.Id = jobDefinition.Id;
            metadata.Name = jobDefinition.Name;
            metadata.HostGroupName = jobDefinition.HostGroupName;
            metadata.HostName = jobDefinition.HostName;
            metadata.Description = jobDefinition.Description;

            SerializeSettings(jobDefinition, metadata);
            SerializeCommand(jobDefinition, metadata);
            SerializeTrigger(jobDefinition, metadata);
         
            return metadata;
        }

        private void SerializeTrigger(JobDefinition jobDefinition, JobDefinitionMetadata metadata)
        {
            Stream stream = null;

            try
            {

                // WriteObject leaves the stream positioned at its end; without rewinding to 0,
                // ReadToEnd would return an empty string.
                stream = new MemoryStream();
                this.triggerSerializer.WriteObject(stream, jobDefinition.Trigger);
                stream.Seek(0L, SeekOrigin.Begin);

                // WriteObject writes UTF-8, which matches the Encoding.UTF8.GetBytes used when the
                // text is read back. Disposing the reader also closes the MemoryStream, and the
                // second Close in finally then has no further effect.
                using (var reader = new StreamReader(stream))
                {
                    metadata.TriggerXml = reader.ReadToEnd();
                }

            }
            finally
            {
                // Runs even when WriteObject throws, so the stream is closed on failure as well.
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
        }

        private void SerializeCommand(JobDefinition jobDefinition, JobDefinitionMetadata metadata)
        {
            Stream stream = null;

            try
            {

                stream = new MemoryStream();
                // The runtime type of jobDefinition.Command must be one of the command types
                // passed to the constructor, or serialization fails here.
                this.commandSerializer.WriteObject(stream, jobDefinition.Command);
                stream.Seek(0L, SeekOrigin.Begin);

                using (var reader = new StreamReader(stream))
                {
                    metadata.CommandXml = reader.ReadToEnd();
                }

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

        private void SerializeSettings(JobDefinition jobDefinition, JobDefinitionMetadata metadata)
        {
            Stream stream = null;

            try
            {

                stream = new MemoryStream();
                // Only these six values are carried in SettingsXml; DeserializeSettings copies the
                // same six back onto the definition.
                var settings = new JobDefinitionSettings();
                settings.Enabled = jobDefinition.Enabled;
                settings.ExecutionTimeLimit = jobDefinition.ExecutionTimeLimit;
                settings.InstanceStartMode = jobDefinition.InstanceStartMode;
                settings.IsHidden = jobDefinition.IsHidden;
                settings.ThreadMode = jobDefinition.ThreadMode;
                settings.Priority = jobDefinition.Priority;
                
                this.settingsSerializer.WriteObject(stream, settings);
                stream.Seek(0L, SeekOrigin.Begin);

                using (var reader = new StreamReader(stream))
                {
                    metadata.SettingsXml = reader.ReadToEnd();
                }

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

        

        private void DeserializeTrigger(JobDefinitionMetadata metatdata, JobDefinition jobDefinition)
        {
            Stream stream = null;

            try
            {
                // The stored XML string is turned back into UTF-8 bytes so the serializer can read
                // it as a stream.
                stream = new MemoryStream(Encoding.UTF8.GetBytes(metatdata.TriggerXml));
                // The root element must describe Trigger or one of the listed subclasses; the cast
                // then gives the trigger its concrete type back.
                jobDefinition.Trigger = (Trigger)this.triggerSerializer.ReadObject(stream);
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

        private void DeserializeCommand(JobDefinitionMetadata metatdata, JobDefinition jobDefinition)
        {
            Stream stream = null;

            try
            {
                stream = new MemoryStream(Encoding.UTF8.GetBytes(metatdata.CommandXml));
                // A command whose type is no longer among the registered command types makes
                // ReadObject throw here.
                jobDefinition.Command = (Command)this.commandSerializer.ReadObject(stream);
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

        private void DeserializeSettings(JobDefinitionMetadata metatdata, JobDefinition jobDefinition)
        {
            Stream stream = null;

            try
            {
                stream = new MemoryStream(Encoding.UTF8.GetBytes(metatdata.SettingsXml));
                // The contract name and namespace in the stored XML must match
                // JobDefinitionSettings, or ReadObject throws.
                var settings = (JobDefinitionSettings)this.settingsSerializer.ReadObject(stream);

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
    }
}

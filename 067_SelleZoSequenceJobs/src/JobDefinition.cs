using System.Runtime.Serialization;
using Designer = System.ComponentModel.DesignerAttribute;

using System;

namespace SelleZo.Sequence.Jobs
{
    using SelleZo.Sequence.Jobs.ComponentModel;

    /// <summary>
    /// The designer types are given as assembly-qualified strings, so this assembly does not need a
    /// compile-time reference to the design assemblies.
    /// </summary>
    [DataContract]
    [Designer(Cm.JobDefinitionDesigner, Cm.WebDesigner)]
    [Designer(Cm.JobDefinitionDesigner, Cm.WebRootDesigner)]
    public class JobDefinition
    {
        [DataMember]
        public Guid Id { get; set; }
        
        [DataMember]
        public bool Enabled { get; set; }
        
        [DataMember]
        public string Name { get; set; }
        
        [DataMember]
        public string HostName { get; set; }

        /// <summary>
        /// The group of the job's host; set from the store's row by whoever reads the definition, not serialized.
        /// </summary>
        public string HostGroupName { get; set; }
        
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Declared as the abstract Command; concrete command types must be known to the serializer
        /// to round-trip.
        /// </summary>
        [DataMember]
        public Command Command { get; set; }

        /// <summary>
        /// Declared as the abstract Trigger; the KnownType list on Trigger decides which subclasses
        /// can be read.
        /// </summary>
        [DataMember]
        public Trigger Trigger { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public JobThreadMode ThreadMode { get; set; }

        [DataMember]
        public JobInstanceStartMode InstanceStartMode { get; set; }

        /// <summary>
        /// Default is 0 while Highest is 1 and Lowest is 7, so a smaller number does not always
        /// mean a higher priority.
        /// </summary>
        [DataMember]
        public JobPriority Priority { get; set; }

        /// <summary>
        /// The amount of time allowed for the job's execution.
        /// </summary>
        [DataMember]
        public TimeSpan ExecutionTimeLimit { get; set; }
    }
}

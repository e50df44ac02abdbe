/*
 * Carries one workflow instance record as a data contract under the contract name
 * WorkflowInstance, so serialized data uses that name rather than the class name. Every property
 * is a DataMember, including the internal ones.
 */
using System;
using System.Runtime.Serialization;
namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Represent a Workflow instance database result
	/// </summary>
	[DataContract( Name="WorkflowInstance", Namespace="http://workflow.example/sequence/2008/03/workflowExecution" )]
	internal sealed class WorkflowInstanceMetadata
	{
		[DataMember]
		internal long Id { get; set; }

		[DataMember]
		internal Guid WorkflowId { get; set; }

		[DataMember]
		internal int WorkflowOldId { get; set; }

		[DataMember]
		internal DateTime CreatedAt { get; set; }

		/// <summary>
		/// Nullable, so a record with no completion time stored carries null here.
		/// </summary>
		[DataMember]
		internal DateTime? CompletedAt { get; set; }

		[DataMember]
		internal int OwnedById { get; set; }

		[DataMember]
		internal int CreatedById { get; set; }

		[DataMember]
		internal int CreatedByOriginalId { get; set; }
		
		[DataMember]
		internal string DisplayField { get; set; }

		[DataMember]
		internal bool IsLate { get; set; }

		[DataMember]
		internal DateTime? UpdatedAt { get; set; }

		[DataMember]
		internal int? UpdatedById { get; set; }

		[DataMember]
		internal int? UpdatedByOriginalId { get; set; }

		[DataMember]
		internal long? SourceWorkflowInstanceId { get; set; }

		[DataMember]
		internal long? SourceActivityInstanceId { get; set; }

		[DataMember]
		internal long? MasterWorkflowInstanceId { get; set; }

		/// <summary>
		/// Unlike the nullable timestamps, RedirectedAt and NextRedirect cannot be null and hold
		/// DateTime.MinValue when never set.
		/// </summary>
		[DataMember]
		internal DateTime RedirectedAt { get; set; }

		[DataMember]
		internal WorkflowInstanceStatus Status { get; set; }

		[DataMember]
		internal DateTime NextRedirect { get; set; }

		[DataMember]
		internal string Stage { get; set; }
		
		[DataMember]
		internal DateTime? LockedUntil { get; set; }

		/// <summary>
		/// DataContractSerializer does not run constructors when it reads, so this constructor
		/// serves only code that builds instances directly.
		/// </summary>
		internal WorkflowInstanceMetadata()
		{
		}
	}
}

/*
 * Maps a directed link between two activities of a workflow, stored as source and target activity
 * ids plus a redirect mode and an order value. Every scalar setter, not only the key, reports
 * changing and changed on each assignment, even when the value is the same. The Workflow property
 * reaches the owning workflow through the WorkflowLinks association. GetGuid and GetInt32 answer
 * name-based lookups for the id fields and Order from the backing fields before deferring to
 * EntityBase.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Data.Entities
{
	[Serializable]
	[DataContract]
	[EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "LinkData")]
	internal sealed class LinkData : EntityBase
	{
		#region Primitive Properties

		[DataMember]
		[EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
		internal Guid Id
		{
			get
			{
				return id;
			}
			set
			{
				ReportPropertyChanging("Id");
				id = value;
				ReportPropertyChanged("Id");
			}
		}
		private Guid id;

		/// <summary>
		/// This is a plain Guid rather than a navigation property, so the activity is referenced by
		/// id only.
		/// </summary>
		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal Guid SourceActivityId
		{
			get
			{
				return sourceActivityId;
			}
			set
			{
				ReportPropertyChanging("SourceActivityId");
				sourceActivityId = value;
				ReportPropertyChanged("SourceActivityId");
			}
		}
		private Guid sourceActivityId;

		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal Guid TargetActivityId
		{
			get
			{
				return targetActivityId;
			}
			set
			{
				ReportPropertyChanging("TargetActivityId");
				targetActivityId = value;
				ReportPropertyChanged("TargetActivityId");
			}
		}
		private Guid targetActivityId;

		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal byte RedirectMode
		{
			get
			{
				return redirectMode;
			}
			set
			{
				ReportPropertyChanging("RedirectMode");
				redirectMode = value;
				ReportPropertyChanged("RedirectMode");
			}
		}
		private byte redirectMode;

		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal int Order
		{
			get
			{
				return order;
			}
			set
			{
				ReportPropertyChanging("Order");
				order = value;
				ReportPropertyChanged("Order");
			}
		}
		private int order;

		#endregion

		#region Navigation Properties

		[SoapIgnore]
        [XmlIgnore]
		[EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowLinks", "Workflows")]
		internal WorkflowData Workflow
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowLinks", "Workflows").Value;
			}
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowLinks", "Workflows").Value = value;
			}
		}

		#endregion

        public override Guid GetGuid(string propertyName)
        {
            // Checks the three Guid names in turn. For example, GetGuid("TargetActivityId")
            // returns the target field, and an unlisted name such as "Workflow" is passed to the
            // base class.
            if (propertyName == "SourceActivityId")
            {
                return sourceActivityId;
            }

            if (propertyName == "TargetActivityId")
            {
                return targetActivityId;
            }

            if (propertyName == "Id")
            {
                return id;
            }

            return base.GetGuid(propertyName);
        }

        public override int GetInt32(string propertyName)
        {
            // Only Order is served here; other Int32 names go to EntityBase.GetInt32.
            if (propertyName == "Order")
            {
                return order;
            }

            return base.GetInt32(propertyName);
        }
    }
}

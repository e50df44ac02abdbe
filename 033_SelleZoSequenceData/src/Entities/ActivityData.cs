/*
 * Maps one workflow activity row for the Entity Framework object layer and for data-contract
 * serialization. Each mapped setter wraps its field write in ReportPropertyChanging and
 * ReportPropertyChanged so the change tracker records the change. Most setters skip both calls
 * when the value is unchanged, while Id reports every assignment. The Properties value lives in
 * the EntityBase extended-property helpers. GetGuid and GetString answer name-based lookups for Id
 * and Name straight from the fields before falling back to the base class.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Data.Entities
{
	[Serializable]
	[DataContract]
	[EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "ActivityData")]
	internal sealed class ActivityData : EntityBase
	{
		#region Primitive Properties

		/// <summary>
		/// Entity key: the setter reports changing and changed even when the same Guid is assigned
		/// again.
		/// </summary>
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

		[DataMember]
		[EdmScalarProperty]
		internal int OldId
		{
			get
			{
				return oldId;
			}
			set
			{
				ReportPropertyChanging("OldId");
				oldId = value;
				ReportPropertyChanged("OldId");
			}
		}
		private int oldId;

		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal string Name
		{
			get
			{
				return name;
			}
			set
			{
				// String != compares by value, so assigning an equal string held in a different
				// instance reports nothing.
				if (name != value)
				{
					ReportPropertyChanging("Name");
					name = value;
					ReportPropertyChanged("Name");
				}
			}
		}
		private string name;

		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal string Alias
		{
			get
			{
				// Falls back to Name while no alias is set. With alias null and name "Review",
				// Alias reads "Review", and setting Alias back to null restores that fallback.
				return alias ?? name;
			}
			set
			{
				if (alias != value)
				{
					ReportPropertyChanging("Alias");
					alias = value;
					ReportPropertyChanged("Alias");
				}
			}
		}
		private string alias;

		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal Guid TypeId
		{
			get
			{
				return typeId;
			}
			set
			{
				if (typeId != value)
				{
					ReportPropertyChanging("TypeId");
					typeId = value;
					ReportPropertyChanged("TypeId");
				}
			}
		}
		private Guid typeId;

		[DataMember]
		[EdmScalarProperty]
		internal string Description
		{
			get
			{
				return description;
			}
			set
			{
				// Description changes are reported so that the entity is marked as modified.
				if (description != value)
				{
					ReportPropertyChanging("Description");
					description = value;
					ReportPropertyChanged("Description");
				}
			}
		}
		private string description;

		/// <summary>
		/// Enabled has no EdmScalarProperty attribute and its setter only stores the value, with no
		/// change reports.
		/// </summary>
		[DataMember]
		internal bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				if (enabled != value)
				{
					enabled = value;
				}
			}
		}
		private bool enabled;

		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal byte QueueType
		{
			get
			{
				return queueType;
			}
			set
			{
				if (queueType != value)
				{
					ReportPropertyChanging("QueueType");
					queueType = value;
					ReportPropertyChanged("QueueType");
				}
			}
		}
		private byte queueType;

		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal bool UIVisible
		{
			get
			{
				return uiVisible;
			}
			set
			{
				if (uiVisible != value)
				{
					ReportPropertyChanging("UIVisible");
					uiVisible = value;
					ReportPropertyChanged("UIVisible");
				}
			}
		}
		private bool uiVisible;

		/// <summary>
		/// Has no backing field here; reads and writes go through the EntityBase extended-property
		/// helpers, and ExtendedPropertyName below returns this property's own name.
		/// </summary>
		[DataMember]
		[EdmScalarProperty]
		internal string Properties
		{
			get
			{
				return GetExtendedProperties();
			}
			set
			{
				SetExtendedProperties(value);
			}
		}

        protected override string ExtendedPropertyName
        {
            get { return "Properties"; }
        }

		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal DateTime CreatedAt
		{
			get
			{
				return createdAt;
			}
			set
			{
				if (createdAt != value)
				{
					ReportPropertyChanging("CreatedAt");
					createdAt = value;
					ReportPropertyChanged("CreatedAt");
				}
			}
		}
		private DateTime createdAt;

		[DataMember]
		[EdmScalarProperty(IsNullable = false)]
		internal int CreatedById
		{
			get
			{
				return createdById;
			}
			set
			{
				if (createdById != value)
				{
					ReportPropertyChanging("CreatedById");
					createdById = value;
					ReportPropertyChanged("CreatedById");
				}
			}
		}
		private int createdById;

		[DataMember]
		[EdmScalarProperty]
		internal DateTime? UpdatedAt
		{
			get
			{
				return updatedAt;
			}
			set
			{
				// The comparison is lifted over nullables: null against any date counts as a
				// change, and null to null reports nothing.
				if (updatedAt != value)
				{
					ReportPropertyChanging("UpdatedAt");
					updatedAt = value;
					ReportPropertyChanged("UpdatedAt");
				}
			}
		}
		private DateTime? updatedAt;

		[DataMember]
		[EdmScalarProperty]
		internal int? UpdatedById
		{
			get
			{
				return updatedById;
			}
			set
			{
				if (updatedById != value)
				{
					ReportPropertyChanging("UpdatedById");
					updatedById = value;
					ReportPropertyChanged("UpdatedById");
				}
			}
		}
		private int? updatedById;

		#endregion

		#region Navigation Properties

		/// <summary>
		/// Reads and writes go through the relationship manager on the WorkflowActivities
		/// association, Workflows end. The getter yields null when no workflow is attached or the
		/// reference hasn't been loaded.
		/// </summary>
		[SoapIgnore]
        [XmlIgnore]
		[EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowActivities", "Workflows")]
		internal WorkflowData Workflow
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowActivities", "Workflows").Value;
			}
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowActivities", "Workflows").Value = value;
			}
		}

		#endregion

        /// <summary>
        /// Serves Id from the field without reflection; any other name is passed to
        /// EntityBase.GetGuid.
        /// </summary>
        public override Guid GetGuid(string propertyName)
        {
            if (propertyName == "Id")
            {
                return id;
            }

            return base.GetGuid(propertyName);
        }

        /// <summary>
        /// Returns the raw name field, not the Alias fallback; other names go to the base class.
        /// </summary>
        public override string GetString(string propertyName)
        {
            if (propertyName == "Name")
            {
                return name;
            }

            return base.GetString(propertyName);
        }
    }
}

/*
 * Maps a form that belongs to a workflow and owns a collection of form fields. Scalar setters
 * report to the Entity Framework change tracker: Id on every assignment, and the rest only when
 * the value differs. Properties is held by the EntityBase extended-property helpers under the name
 * that ExtendedPropertyName returns. All navigation members go through the relationship manager.
 * Workflow and WorkflowReference share the WorkflowForms association, and Fields is the form's end
 * of FormFormFields, whose other end is FormFieldData.Form.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Data.Entities
{
	[Serializable]
	[DataContract]
	[EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "FormData")]
	internal sealed class FormData : EntityBase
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
			// The key setter reports unconditionally, unlike the guarded setters below.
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

		[SoapIgnore]
        [XmlIgnore]
		[EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowForms", "Workflows")]
		internal WorkflowData Workflow
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowForms", "Workflows").Value;
			}
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowForms", "Workflows").Value = value;
			}
		}

        [SoapIgnore]
        [XmlIgnore]
        internal EntityReference<WorkflowData> WorkflowReference
        {
            // Returns the EntityReference itself, so callers can check IsLoaded or call Load
            // before reading Value, which the Workflow property reads directly.
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowForms", "Workflows");
            }
            set
            {
                // A null assignment is ignored and leaves the current reference in place; a
                // non-null one is handed to InitializeRelatedReference for the WorkflowForms
                // association.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowForms", "Workflows", value);
                }
            }
        }

        [SoapIgnore]
        [XmlIgnore]
        [EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "FormFormFields", "FormFields")]
        internal EntityCollection<FormFieldData> Fields
        {
            // The relationship manager owns this collection. Adding or removing items changes the
            // FormFormFields association, and each added field's Form end then points back at this
            // form.
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<FormFieldData>("SelleZo.Sequence.Data.Entities.FormFormFields", "FormFields");
            }
        }
		#endregion
	}
}

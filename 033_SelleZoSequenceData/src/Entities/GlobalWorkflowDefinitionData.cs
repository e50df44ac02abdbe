/*
 * Maps a named workflow definition with update stamps and a Properties value held by the
 * EntityBase extended-property helpers; it has no navigation properties. The Id key setter reports
 * every assignment to the change tracker. Name, UpdatedAt and UpdatedById report only when the
 * value differs, and the nullable fields treat null against a value as a change.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Data.Entities
{
	[Serializable]
	[DataContract]
	[EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "GlobalWorkflowDefinitionData")]
	internal sealed class GlobalWorkflowDefinitionData : EntityBase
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

		[DataMember]
		[EdmScalarProperty]
		internal string Properties
		{
			get
			{
				return GetExtendedProperties();
			}
			// Delegates to SetExtendedProperties; ExtendedPropertyName below returns this
			// property's own name.
			set
			{
				SetExtendedProperties(value);
			}
		}

        protected override string ExtendedPropertyName
        {
            get { return "Properties"; }
        }
		#endregion
	}
}

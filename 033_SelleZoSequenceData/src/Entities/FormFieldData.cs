/*
 * Maps one field of a form, holding only its key and a Properties value kept by the EntityBase
 * extended-property helpers. The Form property reads and writes the FormFormFields association
 * through the relationship manager at its Forms end. The form side of the same association is
 * FormData.Fields, so setting Form also updates that form's Fields collection.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Data.Entities
{
	[Serializable]
	[DataContract]
	[EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "FormFieldData")]
	internal sealed class FormFieldData : EntityBase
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
		#endregion

		#region Navigation Properties

		[SoapIgnore]
        [XmlIgnore]
		[EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "FormFormFields", "Forms")]
		internal FormData Form
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<FormData>("SelleZo.Sequence.Data.Entities.FormFormFields", "Forms").Value;
			}
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<FormData>("SelleZo.Sequence.Data.Entities.FormFormFields", "Forms").Value = value;
			}
		}
		#endregion
	}
}

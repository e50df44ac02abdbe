/*
 * Maps an activity type as a Guid key and a display name for the Entity Framework object layer.
 * The TypeId key setter reports every assignment to the change tracker, while TypeName reports
 * only when the new string differs by value.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Data.Entities
{
	[Serializable]
	[DataContract]
	[EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "ActivityType")]
	internal sealed class ActivityType : EntityBase
	{
		#region Primitive Properties

		[EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
		internal Guid TypeId
		{
			get
			{
				return typeId;
			}
			set
			{
				ReportPropertyChanging("TypeId");
				typeId = value;
				ReportPropertyChanged("TypeId");
			}
		}
		private Guid typeId;

		[EdmScalarProperty(IsNullable = false)]
		internal string TypeName
		{
			get
			{
				return typeName;
			}
			set
			{
				if (typeName != value)
				{
					ReportPropertyChanging("TypeName");
					typeName = value;
					ReportPropertyChanged("TypeName");
				}
			}
		}
		private string typeName;

		#endregion
	}
}

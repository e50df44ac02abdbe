/*
 * Adapts an EntityProperty to PropertyDescriptor. Display name, types and read-only state come
 * from the entity property. Values go through named fields for data rows and through the CLR
 * member for other objects, and each write is followed by a value-changed notification.
 */
using System;
using System.ComponentModel;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Modeling
{
	/// <summary>
	/// Describes one member of an entity type to data binding: data rows are read and written by
	/// the member's name, other objects through the member itself.
	/// </summary>
	internal sealed class EntityPropertyDescriptor : PropertyDescriptor
	{
		private readonly EntityProperty property;

		internal EntityPropertyDescriptor(EntityProperty property)
			: base(property.Name, null)
		{
			this.property = property;
		}

		internal EntityProperty EntityProperty
		{
			get { return this.property; }
		}

		public override string DisplayName
		{
			get { return this.property.DisplayName; }
		}

		public override Type ComponentType
		{
			// For a data table this is IDataRow, matching the row objects that GetValue and
			// SetValue recognise.
			get { return this.property.DeclaringType.ClrType; }
		}

		public override Type PropertyType
		{
			get { return this.property.ClrType; }
		}

		public override bool IsReadOnly
		{
			get { return !this.property.IsUpdatable; }
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override object GetValue(object component)
		{
			var row = component as IDataRow;
			if (row != null)
				return row.Field(this.property.Name);

			return this.property.ClrMember.GetValue(component);
		}

		public override void SetValue(object component, object value)
		{
			var row = component as IDataRow;
			if (row != null)
				row.SetField(this.property.Name, value);
			else
				this.property.ClrMember.SetValue(component, value);

			// Raised after either kind of write so bound listeners see the change. Resetting and
			// serializing are not offered: CanResetValue and ShouldSerializeValue both return
			// false.
			OnValueChanged(component, EventArgs.Empty);
		}

		public override void ResetValue(object component)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Type descriptor of the operational activities: the properties it shows are the ones
	/// SetProperties puts in the list. This base lists the members the activity inherits (declared on
	/// Activity, OperationalActivity and above); derived descriptors add, replace or drop members.
	/// </summary>
	public class OperationalActivityTypeDescriptor : CustomTypeDescriptor
	{
		private readonly Type objectType;

		public OperationalActivityTypeDescriptor(Type objectType, ICustomTypeDescriptor parent)
			: base(parent)
		{
			this.objectType = objectType;
		}

		protected Type ObjectType
		{
			get { return objectType; }
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			return Filter(base.GetProperties());
		}

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return Filter(base.GetProperties(attributes));
		}

		protected virtual void SetProperties(PropertyDescriptorCollection properties, List<PropertyDescriptor> list)
		{
			foreach (PropertyDescriptor property in properties)
			{
				if (!property.ComponentType.IsSubclassOf(typeof(OperationalActivity)))
				{
					list.Add(property);
				}
			}
		}

		private PropertyDescriptorCollection Filter(PropertyDescriptorCollection properties)
		{
			var list = new List<PropertyDescriptor>();
			SetProperties(properties, list);
			return new PropertyDescriptorCollection(list.ToArray(), true);
		}
	}

	/// <summary>
	/// The descriptor of an activity type T: the inherited members plus the members T (and the
	/// activity classes between it and OperationalActivity) declare.
	/// </summary>
	public class DefaultOperationActivityTypeDescriptor<T> : OperationalActivityTypeDescriptor
	{
		public DefaultOperationActivityTypeDescriptor(Type objectType, ICustomTypeDescriptor parent)
			: base(objectType, parent)
		{
		}

		protected override void SetProperties(PropertyDescriptorCollection properties, List<PropertyDescriptor> list)
		{
			base.SetProperties(properties, list);

			foreach (PropertyDescriptor property in properties)
			{
				if (property.ComponentType.IsSubclassOf(typeof(OperationalActivity)) && property.ComponentType.IsAssignableFrom(typeof(T)))
				{
					list.Add(property);
				}
			}
		}
	}
}

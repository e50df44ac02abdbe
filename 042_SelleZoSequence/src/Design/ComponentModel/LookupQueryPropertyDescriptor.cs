namespace SelleZo.Sequence.Design.ComponentModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using SelleZo.Sequence.Data.Modeling.Emit;

	/// <summary>
	/// Type descriptor of a lookup table's <see cref="T:EntityQueryBuilder"/> in the property grid: the query's own
	/// properties, with its cache policy shown as the policy's properties, each read and written on the query's
	/// policy through a <see cref="CachePolicyPropertyDescriptor"/>.
	/// </summary>
	internal sealed class LookupQueryPropertyDescriptor : CustomTypeDescriptor
	{
		private const string CachePolicyPropertyName = "CachePolicy";
		private Type componentType;

		public LookupQueryPropertyDescriptor(Type componentType, ICustomTypeDescriptor parent)
			: base(parent)
		{
			this.componentType = componentType;
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(null);
		}

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			PropertyDescriptorCollection baseProps = base.GetProperties(attributes);
			List<PropertyDescriptor> props = new List<PropertyDescriptor>();

			foreach (PropertyDescriptor prop in baseProps)
			{
				if (prop.Name == CachePolicyPropertyName)
				{
					foreach (PropertyDescriptor policyProp in TypeDescriptor.GetProperties(prop.PropertyType, attributes))
					{
						props.Add(new CachePolicyPropertyDescriptor(this.componentType, policyProp));
					}
					continue;
				}
				props.Add(prop);
			}

			return new PropertyDescriptorCollection(props.ToArray());
		}
	}
}

/*
 * Builds the property list shown for a TypeTypeBinding in the web property editor. The base
 * descriptor's DerivedType, IsNull, DataSource and Value properties are wrapped with new
 * attributes and editors; other base properties are dropped. When the binding has a TypeBuilder,
 * the builder's own properties replace DataSource and Value. The result is always ordered Type
 * first and IsNull last.
 */
#region NS

using System;
using System.Linq;
using System.Web.UI;
using System.ComponentModel;
using System.Collections.Generic;

using SelleZo.Sequence.Design.Web.UI;

using SelleZo.Sequence.ComponentModel;
#endregion NS

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
	internal sealed class TypeTypeBindingTypeDescriptor : TypeBindingTypeDescriptor<TypeTypeBinding>
	{
		internal TypeTypeBindingTypeDescriptor(IBindingEditor editor, TypeTypeBinding binding, ICustomTypeDescriptor parent)
			: base(editor, binding, parent)
		{}

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// Each slot stays null if the base descriptor supplies no property of that name.
			PropertyDescriptor typePd = null;
			PropertyDescriptor isNullPd = null;
			PropertyDescriptor dataSourcePd = null;
			PropertyDescriptor valuePd = null;

			var listItemBinding = this.Binding.Parent as ListItemBinding;

			foreach (PropertyDescriptor pd in base.GetProperties(attributes))
			{
				// DerivedType is shown as "Type"; RefreshProperties.All makes the grid rebuild the
				// list after it changes, since the set of properties depends on it.
				if (pd.Name == "DerivedType")
				{
					typePd = new TypeBindingTypePropertyDescriptor(pd, new Attribute[] {
						new DisplayNameAttribute("Type"),
						new EditorAttribute(typeof(TypeBindingTypeWebUITypeEditor), typeof(IWebUITypeEditor)),
						RefreshPropertiesAttribute.All
					}, this.Editor);
                    continue;
				}

				if (pd.Name == "IsNull")
				{
                    isNullPd = new TypeBindingPropertyDescriptor(pd, new Attribute[] {
						RefreshPropertiesAttribute.All,
						new ReadOnlyAttribute((listItemBinding != null) && ((ListTypeBinding)listItemBinding.Parent).AutoPopulate)
					});
                    continue;
				}

				// DataSource and Value are only captured when there is no TypeBuilder, because a
				// builder supplies its own properties instead.
				if (this.Binding.TypeBuilder == null)
				{
					if (pd.Name == "DataSource")
					{
						dataSourcePd = new TypeBindingPropertyDescriptor(pd, new Attribute[] {
							new EditorAttribute(typeof(TypeBindingExpressionWebUITypeEditor), typeof(IWebUITypeEditor)),
							RefreshPropertiesAttribute.All
						});
                        continue;
					}

					if (pd.Name == "Value")
					{
						valuePd = new TypeBindingPropertyDescriptor(pd, new Attribute[] {
							new EditorAttribute(typeof(TypeBindingExpressionWebUITypeEditor), typeof(IWebUITypeEditor)),
							RefreshPropertiesAttribute.All
						});
                        continue;
					}
				}
			}
			List<PropertyDescriptor> properties = new List<PropertyDescriptor>();

			if (typePd != null)
			{
                properties.Add(typePd);
			};

			// With a TypeBuilder, its Type and IsNull properties are skipped so they do not repeat
			// the wrapped Type and IsNull.
			if (this.Binding.TypeBuilder != null)
			{
				foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this.Binding.TypeBuilder))
				{
					if ((pd.Name != "Type") && (pd.Name != "IsNull"))
						properties.Add(new TypeBuilderBindingPropertyDescriptor(pd));
				}

			} else
			if (!this.Binding.DerivedType.IsAbstract)
			{
				if (dataSourcePd != null)
				{
                    properties.Add(dataSourcePd);
				};

				if (valuePd != null)
				{
                    properties.Add(valuePd);
				};
			}

			// IsNull is added after every other property, so it always comes last.
			if (isNullPd != null)
			{
                properties.Add(isNullPd);
			};

			return new PropertyDescriptorCollection(properties.ToArray());
		}
	}
}

/*
 * Supplies a property grid item that shows the type of a primitive type binding as text. Nullable
 * types are written out with their type argument, so a nullable Int32 shows as Nullable<Int32>,
 * and other types show their short name.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using System;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
    public sealed class PrimitiveTypeBindingTypeWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new PrimitiveTypeBindingTypePropertyGridItem(context);
        }

        #region Nested type: PrimitiveTypeBindingTypePropertyGridItem

        private class PrimitiveTypeBindingTypePropertyGridItem : PropertyGridItem
        {
            #region Constructors

            public PrimitiveTypeBindingTypePropertyGridItem(ITypeDescriptorContext context) : base(context)
            {
            }

            #endregion

			protected override string GetValueText()
			{
				Type type = GetTypeTypeBinding().Type;
				if (TypeUtil.IsNullableType(type))
					return "Nullable<" + type.GetGenericArguments()[0].Name + ">";
				return type.Name;
			}

            /// <summary>
            /// The instance must be either a NamedTypeBindingTypeDescriptor, whose member binding
            /// holds the TypeBinding, or a PrimitiveTypeBindingTypeDescriptor. Any other instance
            /// makes the cast throw.
            /// </summary>
            private TypeBinding GetTypeTypeBinding()
            {
                if (Instance is NamedTypeBindingTypeDescriptor)
                    return ((NamedTypeBindingTypeDescriptor)Instance).Binding.TypeBinding;
                return ((PrimitiveTypeBindingTypeDescriptor)Instance).Binding;
            }
        }

        #endregion
    }
}

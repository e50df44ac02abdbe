/*
 * Registers the drop-down template under a fixed id, display name and the ComboBox control type.
 * It is offered for yes/no enum values and for value properties that are associations.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class DropDownListTemplateInfo : PropertyUIGeneratorInfo<DropDownListTemplate>
    {
        public override Guid Id
        {
            get { return Constants.DropDownListTemplateId; }
        }

        public override string DisplayName
        {
            get { return "DropDownList"; }
        }

        public override Type ControlType
        {
            get { return typeof(SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox); }
        }

        /// <summary>
        /// A yes/no value, or an association's value, whose list the related query gives.
        /// </summary>
        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            // && binds tighter than ||, so this accepts any EnumBoolean property, or a property of
            // kind Value that is also an association. A plain Boolean goes to CheckBoxTemplateInfo
            // instead.
            return property.TypeKind == EntityTypeKind.EnumBoolean
                || property.TypeKind == EntityTypeKind.Value && property.IsAssociation;
        }
    }
}

/*
 * Registers the checkbox template under a fixed id, display name and control type, and offers it
 * only for properties whose type kind is Boolean.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class CheckBoxTemplateInfo : PropertyUIGeneratorInfo<CheckBoxTemplate>
    {
        public override Guid Id
        {
            get { return Constants.CheckBoxTemplateId; }
        }

        public override string DisplayName
        {
            get { return "CheckBox"; }
        }

        public override Type ControlType
        {
            get { return typeof(SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox); }
        }

        /// <summary>
        /// A true/false value.
        /// </summary>
        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            // Every other kind gives false, EnumBoolean included; DropDownListTemplateInfo takes
            // that case. The templateInfo argument is not used.
            return property.TypeKind == EntityTypeKind.Boolean;
        }
    }
}

/*
 * Registers the date picker template under a fixed id, display name and control type, and offers
 * it for Date and DateTime properties.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class DatePickerTemplateInfo : PropertyUIGeneratorInfo<DatePickerTemplate>
    {
        public override Guid Id
        {
            get { return Constants.DatePickerTemplateId; }
        }

        public override string DisplayName
        {
            get { return "DatePicker"; }
        }

        public override Type ControlType
        {
            get { return typeof(SelleZo.Sequence.Forms.Web.UI.Controls.DatePicker); }
        }

        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            // This is the same test that DateTimePickerTemplateInfo uses, so both templates are
            // offered for the same properties.
            return property.TypeKind == EntityTypeKind.Date || property.TypeKind == EntityTypeKind.DateTime;
        }
    }
}

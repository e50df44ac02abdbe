/*
 * Registers the date-time picker template under a fixed id, display name and control type, and
 * offers it for Date and DateTime properties.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class DateTimePickerTemplateInfo : PropertyUIGeneratorInfo<DateTimePickerTemplate>
    {
        public override Guid Id
        {
            get { return Constants.DateTimePickerTemplateId; }
        }

        public override string DisplayName
        {
            get { return "DateTimePicker"; }
        }

        public override Type ControlType
        {
            get { return typeof(SelleZo.Sequence.Forms.Web.UI.Controls.DateTimePicker); }
        }

        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            // The test is the same as DatePickerTemplateInfo's, so both templates are offered for
            // the same properties.
            return property.TypeKind == EntityTypeKind.Date || property.TypeKind == EntityTypeKind.DateTime;
        }
    }
}

/*
 * Registers the TimePicker property generator and offers it for Time and DateTime properties only.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class TimePickerTemplateInfo : PropertyUIGeneratorInfo<TimePickerTemplate>
    {
        public override Guid Id
        {
            get { return Constants.TimePickerTemplateId; }
        }

        public override string DisplayName
        {
            get { return "TimePicker"; }
        }

        public override Type ControlType
        {
            get { return typeof(SelleZo.Sequence.Forms.Web.UI.Controls.TimePicker); }
        }

        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            // Every other kind gives false. templateInfo plays no part, so the mode never changes
            // the answer.
            return property.TypeKind == EntityTypeKind.Time || property.TypeKind == EntityTypeKind.DateTime;
        }
    }
}

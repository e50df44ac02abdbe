/*
 * A property control template whose only change is the tag name DateTimePicker.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class DateTimePickerTemplate : PropertyControlTemplate
    {
        protected override string TagName
        {
            get { return "DateTimePicker"; }
        }
    }
}

/*
 * A property control template whose only change is the tag name DatePicker.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class DatePickerTemplate : PropertyControlTemplate
    {
        protected override string TagName
        {
            get { return "DatePicker"; }
        }
    }
}

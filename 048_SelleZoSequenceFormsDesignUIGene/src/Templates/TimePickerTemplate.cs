/*
 * Supplies the TimePicker tag name for the inherited property control template to write.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class TimePickerTemplate : PropertyControlTemplate
    {
        protected override string TagName
        {
            get { return "TimePicker"; }
        }
    }
}

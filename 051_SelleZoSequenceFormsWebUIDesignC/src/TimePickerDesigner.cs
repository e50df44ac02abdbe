/*
 * Time picker designer that takes all its behavior from its base.
 */
using SelleZo.Rad.Web.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    public class TimePickerDesigner : RadTimePickerDesigner
    {
        public TimePickerDesigner()
            : base()
        { }
    }
}

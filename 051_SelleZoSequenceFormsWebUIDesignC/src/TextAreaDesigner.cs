/*
 * Text area designer taking all its behavior from the text box designer.
 */
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Rad.Web.Design;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    public class TextAreaDesigner : RadTextBoxDesigner
    {
        public TextAreaDesigner() : base() { }
    }
}

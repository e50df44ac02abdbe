using System.ComponentModel;
using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// The forms' number box: the base number box as the forms use it (the design-time helpers
    /// register it for whole numbers).
    /// </summary>
    [ToolboxData("<{0}:NumericTextBox runat=\"server\"></{0}:NumericTextBox>")]
    [Description("Numeric Text Box")]
    public class NumericTextBox : RadNumericTextBox
    {
    }
}

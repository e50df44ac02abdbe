using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// MultiPageID type converter
    /// </summary>
    internal class MultiPageIDTypeConverter : ControlIDConverter
    {

        /// <summary>
        /// Filters the control.
        /// </summary>
        /// <param name="control">The control.</param>
        protected override bool FilterControl(Control control)
        {
            // Only RadMultiPage controls are offered as MultiPageID choices.
            return control is RadMultiPage;
        }
    }
}

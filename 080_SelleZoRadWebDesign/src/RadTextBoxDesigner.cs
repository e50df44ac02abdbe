/*
 * Uses ControlDesigner unchanged, adding only a public parameterless constructor.
 */
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadTextBoxDesigner : ControlDesigner
    {
        public RadTextBoxDesigner()
        {
        }
    }
}

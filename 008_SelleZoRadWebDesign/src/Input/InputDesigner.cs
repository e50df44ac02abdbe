using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base designer of the input controls (text, numeric and masked text boxes); the derived
    /// designers add their smart-tag action lists (<see cref="InputActionList"/>) after or before
    /// the base ones.
    /// </summary>
    public class InputDesigner : ControlDesigner
    {
    }
}

using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// A validator reads an input's Text (a RequiredFieldValidator's ControlToValidate may name the input).
    /// </summary>
    [ValidationProperty("Text")]
    public abstract partial class RadInputControl
    {
    }
}

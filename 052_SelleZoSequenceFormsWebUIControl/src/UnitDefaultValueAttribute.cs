using System.ComponentModel;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// Default value of a <see cref="Unit"/> property, given as a number and a unit type
    /// (500, Pixel gives 500px).
    /// </summary>
    internal sealed class UnitDefaultValueAttribute : DefaultValueAttribute
    {
        public UnitDefaultValueAttribute(double value, UnitType type)
            : base(new Unit(value, type))
        {
        }
    }
}

using System.ComponentModel;
using System.Globalization;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    /// <summary>
    /// Default value of a culture property: the current UI culture at the time it is read, so
    /// the designer does not persist a culture equal to the user's own.
    /// </summary>
    internal sealed class CurrentUICultureDefaultValueAttribute : DefaultValueAttribute
    {
        public CurrentUICultureDefaultValueAttribute()
            : base((object)null)
        {
        }

        public override object Value
        {
            get { return CultureInfo.CurrentUICulture; }
        }
    }
}

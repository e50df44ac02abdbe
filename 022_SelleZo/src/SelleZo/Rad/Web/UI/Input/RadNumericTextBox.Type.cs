using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadNumericTextBox
    {
        /// <summary>Whether the number is shown as a plain number, an amount of money or a percentage.</summary>
        [DefaultValue(NumericType.Number)]
        public virtual NumericType Type
        {
            get { return GetViewStateValue("Type", NumericType.Number); }
            set { ViewState["Type"] = value; }
        }
    }
}

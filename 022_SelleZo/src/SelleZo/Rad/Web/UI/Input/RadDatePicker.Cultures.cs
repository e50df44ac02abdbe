using System.Globalization;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadDatePicker
    {
        /// <summary>Culture of the picker's calendar (first day of week, month names); the current culture unless set.</summary>
        public virtual CultureInfo Culture
        {
            get { return GetViewStateValue("Culture", CultureInfo.CurrentCulture); }
            set { ViewState["Culture"] = value; }
        }

        /// <summary>Culture of the picker's own texts; the current UI culture unless set.</summary>
        public virtual CultureInfo UICulture
        {
            get { return GetViewStateValue("UICulture", CultureInfo.CurrentUICulture); }
            set { ViewState["UICulture"] = value; }
        }
    }
}

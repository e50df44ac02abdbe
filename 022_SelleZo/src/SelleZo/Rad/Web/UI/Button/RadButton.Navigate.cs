using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadButton
    {
        /// <summary>The page the button goes to when clicked, instead of posting back; none when empty.</summary>
        [DefaultValue("")]
        public virtual string NavigateUrl
        {
            get { return (string)ViewState["NavigateUrl"] ?? string.Empty; }
            set { ViewState["NavigateUrl"] = value; }
        }
    }
}

using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A step of a wizard: its title and its content (the controls placed in it).</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class RadWizardStep : Control
    {
        [DefaultValue("")]
        public string Title
        {
            get { return (string)ViewState["Title"] ?? string.Empty; }
            set { ViewState["Title"] = value; }
        }
    }
}

using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The button's content template: controls written inside the button's tag (such as a label whose text the
    /// page sets), made when the button is initialized so the page finds them by their ids.
    /// </summary>
    public partial class RadButton
    {
        [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single)]
        public ITemplate ContentTemplate { get; set; }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            if (ContentTemplate != null)
            {
                ContentTemplate.InstantiateIn(this);
            }
        }
    }
}

using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A pager of a pageable control, made of its fields (buttons, numeric pages, slider, ...).</summary>
    [EmbeddedSkin("DataPager")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadDataPager : RadWebControl
    {
        private RadDataPagerFieldCollection fields;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual RadDataPagerFieldCollection Fields
        {
            get { return fields ?? (fields = new RadDataPagerFieldCollection(this)); }
        }
    }
}

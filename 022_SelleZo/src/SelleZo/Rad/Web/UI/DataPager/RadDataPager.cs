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

        /// <summary>The ID of the control the pager pages; PagedControlID names a pageable item container.</summary>
        public virtual string PagedControlID
        {
            get { return GetViewStateValue("PagedControlID", string.Empty); }
            set { ViewState["PagedControlID"] = value; }
        }

        public virtual bool AllowSEOPaging
        {
            get { return GetViewStateValue("AllowSEOPaging", false); }
            set { ViewState["AllowSEOPaging"] = value; }
        }

        public virtual string SEOPagingQueryPageKey
        {
            get { return GetViewStateValue("SEOPagingQueryPageKey", string.Empty); }
            set { ViewState["SEOPagingQueryPageKey"] = value; }
        }
    }
}

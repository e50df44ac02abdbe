using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A tab of a tab strip, with its child tabs.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadTab : ControlItem
    {
        private RadTabCollection tabs;
        private System.Web.UI.AttributeCollection attributes;

        /// <summary>The tab strip the tab belongs to.</summary>
        [Browsable(false)]
        public RadTabStrip TabStrip { get; internal set; }

        /// <summary>The tab's child tabs.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadTabCollection Tabs
        {
            get { return tabs ?? (tabs = new RadTabCollection(TabStrip, this)); }
        }

        /// <summary>The tab's index among the strip's tabs; -1 outside a strip.</summary>
        [Browsable(false)]
        public int TabIndex
        {
            get { return TabStrip == null ? -1 : TabStrip.Tabs.IndexOf(this); }
        }

        /// <summary>Whether the tab only separates its neighbours.</summary>
        [DefaultValue(false)]
        public bool IsSeparator { get; set; }

        [DefaultValue(false)]
        public bool Selected { get; set; }

        [DefaultValue(true)]
        public bool Enabled { get; set; } = true;

        /// <summary>The ID of the page view of the tab strip's multi page that the tab shows.</summary>
        [DefaultValue("")]
        public string PageViewID { get; set; } = string.Empty;

        /// <summary>The page view PageViewID names in the tab strip's multi page; null when there is none.</summary>
        [Browsable(false)]
        public RadPageView PageView
        {
            get
            {
                RadMultiPage multiPage = TabStrip == null ? null : TabStrip.MultiPage;
                if (multiPage == null || string.IsNullOrEmpty(PageViewID))
                {
                    return null;
                }
                foreach (RadPageView pageView in multiPage.PageViews)
                {
                    if (pageView.ID == PageViewID)
                    {
                        return pageView;
                    }
                }
                return null;
            }
        }

        /// <summary>The attributes the tab's element is written with.</summary>
        [Browsable(false)]
        public System.Web.UI.AttributeCollection Attributes
        {
            get { return attributes ?? (attributes = new System.Web.UI.AttributeCollection(new StateBag(true))); }
        }

        /// <summary>The inline style the tab's element is written with.</summary>
        [Browsable(false)]
        public CssStyleCollection Style
        {
            get { return Attributes.CssStyle; }
        }
    }
}

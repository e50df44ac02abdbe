using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A set of page views of which one is shown at a time.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadMultiPage : RadWebControl
    {
        private RadPageViewCollection pageViews;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadPageViewCollection PageViews
        {
            get { return pageViews ?? (pageViews = new RadPageViewCollection(this)); }
        }

        /// <summary>Whether only the selected page view is written to the page.</summary>
        [DefaultValue(false)]
        public virtual bool RenderSelectedPageOnly
        {
            get { return GetViewStateValue("RenderSelectedPageOnly", false); }
            set { ViewState["RenderSelectedPageOnly"] = value; }
        }

        /// <summary>The index of the page view shown; -1: none.</summary>
        [DefaultValue(-1)]
        public virtual int SelectedIndex
        {
            get { return GetViewStateValue("SelectedIndex", -1); }
            set { ViewState["SelectedIndex"] = value; }
        }

        /// <summary>The selected page view is shown; the others are hidden, or left out where only the selected one is written.</summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (RadPageView pageView in PageViews)
            {
                if (pageView.Index == SelectedIndex)
                {
                    pageView.RenderControl(writer);
                }
                else if (!RenderSelectedPageOnly)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);
                    pageView.RenderControl(writer);
                    writer.RenderEndTag();
                }
            }
        }
    }

    /// <summary>The page views of a multi page; a page view added to them belongs to it.</summary>
    public class RadPageViewCollection : Collection<RadPageView>
    {
        private readonly RadMultiPage owner;

        public RadPageViewCollection(RadMultiPage owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, RadPageView item)
        {
            item.MultiPage = owner;
            base.InsertItem(index, item);
            // a page view is one of the multi page's child controls (its controls live in the page)
            owner.Controls.Add(item);
        }

        protected override void SetItem(int index, RadPageView item)
        {
            item.MultiPage = owner;
            base.SetItem(index, item);
        }
    }
}

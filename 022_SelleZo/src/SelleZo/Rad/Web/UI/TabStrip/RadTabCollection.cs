using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The tabs of a tab strip or the child tabs of a tab; a tab added to them belongs to their strip.</summary>
    public class RadTabCollection : Collection<RadTab>
    {
        private readonly RadTabStrip tabStrip;
        private readonly RadTab parent;

        public RadTabCollection(RadTabStrip tabStrip, RadTab parent)
        {
            this.tabStrip = tabStrip;
            this.parent = parent;
        }

        protected override void InsertItem(int index, RadTab item)
        {
            item.TabStrip = tabStrip ?? (parent == null ? null : parent.TabStrip);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, RadTab item)
        {
            item.TabStrip = tabStrip ?? (parent == null ? null : parent.TabStrip);
            base.SetItem(index, item);
        }
    }
}

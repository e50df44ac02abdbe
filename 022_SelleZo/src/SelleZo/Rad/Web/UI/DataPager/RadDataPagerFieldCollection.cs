using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The fields of a data pager; a field added to them belongs to their pager.</summary>
    public class RadDataPagerFieldCollection : Collection<RadDataPagerField>
    {
        private readonly RadDataPager owner;

        public RadDataPagerFieldCollection(RadDataPager owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, RadDataPagerField item)
        {
            item.Owner = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, RadDataPagerField item)
        {
            item.Owner = owner;
            base.SetItem(index, item);
        }
    }
}

/*
 * Holds the choices made across the wizard pages; the layout page reads them to set paging, insert
 * position, pager mode and command buttons.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadListViewWizardFormSettings
    {
        public bool EnableSelection { get; set; }

        public bool EnableDeletes { get; set; }

        public bool EnableUpdates { get; set; }

        public PagerMode SelectedPagerMode { get; set; }

        public RadListViewInsertItemPosition InsertPosition { get; set; }

        public bool EnablePaging { get; set; }
    }
}

/*
 * Holds the tree list options for selection, paging, borders, tree lines and grid lines.
 * RadTreeListWizardForm creates one instance and shares it with every wizard page.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    class RadTreeListWizardFormSettings
    {
        public bool AllowMultiItemSelection { get; set; }
        public bool EnableSelection { get; set; }
        public bool EnablePaging { get; set; }
        public TreeListPagerMode SelectedPagerMode { get; set; }
        public int PageSize { get; set; }
        public bool ShowOuterBorders { get; set; }
        public bool ShowTreeLines { get; set; }
        public TreeListGridLines GridLines { get; set; }
    }
}

using System.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.DataModel
{
    /// <summary>
    /// The data model toolbox's tree of the form's data sources (its nodes are ListBoxTreeNodes).
    /// </summary>
    public class DataSourceTree : TreeView
    {
    }
}

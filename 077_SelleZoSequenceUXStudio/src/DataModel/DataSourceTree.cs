using System.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.DataModel
{
    /// <summary>
    /// The data model toolbox's tree of the form's data sources (its nodes are ListBoxTreeNodes).
    /// Written from the toolbox that holds it; no part holds it.
    /// </summary>
    public class DataSourceTree : TreeView
    {
    }
}

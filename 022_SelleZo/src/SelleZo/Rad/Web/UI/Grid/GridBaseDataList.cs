using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Base of the grid: a data-bound control rendered as a div around its table views.
    /// </summary>
    public abstract class GridBaseDataList : RadDataBoundControl
    {
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }
    }
}

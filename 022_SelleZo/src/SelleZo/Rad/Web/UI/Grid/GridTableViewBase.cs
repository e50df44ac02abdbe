using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>What every table of a grid is: a naming container rendered as a table, owned by its grid.</summary>
    public abstract class GridTableViewBase : WebControl, INamingContainer
    {
        protected GridTableViewBase(HtmlTextWriterTag tag)
            : base(tag)
        {
        }

        [Browsable(false)]
        public RadGrid OwnerGrid { get; internal set; }
    }
}

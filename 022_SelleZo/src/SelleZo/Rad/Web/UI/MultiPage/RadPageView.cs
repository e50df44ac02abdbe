using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>One page of a multi page, holding its own controls.</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class RadPageView : WebControl
    {
        /// <summary>The multi page the page view belongs to.</summary>
        [Browsable(false)]
        public RadMultiPage MultiPage { get; internal set; }

        /// <summary>The page view's place among its multi page's page views; -1 when it belongs to none.</summary>
        [Browsable(false)]
        public int Index
        {
            get { return MultiPage == null ? -1 : MultiPage.PageViews.IndexOf(this); }
        }
    }
}

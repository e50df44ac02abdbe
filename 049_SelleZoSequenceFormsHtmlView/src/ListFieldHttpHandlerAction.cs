/*
 * Names the two actions a list-field HTTP handler request can ask for.
 */
using System.Web;
using System.Web.SessionState;

using SelleZo.Sequence.Caching;

namespace SelleZo.Sequence.Forms.HtmlView
{
    enum ListFieldHttpHandlerAction
    {
        GetItems, CheckItem
    }
}

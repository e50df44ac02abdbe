// Several pages import SelleZo.Sequence.Web.UI.Portal but use nothing from it, and no part declares
// that namespace; this declaration lets the import resolve.
namespace SelleZo.Sequence.Web.UI.Portal
{
}

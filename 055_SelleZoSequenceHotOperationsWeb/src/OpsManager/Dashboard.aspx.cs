/*
 * Operation-manager page that adds no code; the manager base page checks access, builds the
 * solution context and adds the selector.
 */
using SelleZo.Sequence.Security;
using System.Web.UI.WebControls;
using SelleZo.Sequence.HotOperations.Views;
using System.Resources;
using System.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Utility;
using System.Security;
using System.Web;

namespace SelleZo.Sequence.HotOperations.Web.OpsManager
{
    public class Dashboard : HotOperationsManagerBasePage
    {
    }
}

/*
 * Operation-manager page with no code of its own; context setup, the IsOpsManager check and the
 * solution selector all come from the manager base page.
 */
using SelleZo.Sequence.Web.UI.Portal;
using SelleZo.Sequence.Security;
using System.Web.UI.WebControls;
using SelleZo.Sequence.HotOperations.Views;
using System.Resources;
using System.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Utility;
using System.Security;
using System.Web;

namespace SelleZo.Sequence.HotOperations.Web.OpsManager
{
    public class CasesList : HotOperationsManagerBasePage
    {
    }
}

/*
 * Operation-manager page that adds no code; the manager base page checks access, builds the
 * solution context and adds the selector.
 */
using System.Web.UI;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web;
using System.Resources;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.HotOperations.Web.OpsManager
{
    public class AllocationBoard : HotOperationsManagerBasePage
    {
    }
}

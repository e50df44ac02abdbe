/*
 * Fixes the wizard designer view's component type to Solution, so subclasses get a Solution-typed
 * SaveTo along with the details mode and nested-view saving of ComponentDesignerWizardView.
 */
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Properties;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.ServiceModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebExceptionHandling;

namespace SelleZo.Sequence.Design.Web.UI
{
	public abstract class SolutionWizardView : ComponentDesignerWizardView<Solution>
	{
	}
}

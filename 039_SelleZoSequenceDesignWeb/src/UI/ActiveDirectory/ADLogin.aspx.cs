/*
 * Active Directory login settings page exposing its wizard form and settings wizard page.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.ActiveDirectory
{
	public class ADLogin : ActiveDirectorySecuredPage
	{
		protected WizardForm WizardForm;
		protected WizardTemplatedPage ActiveDirectoryLoginSettingsWizard;
	}
} 

/*
 * Abstract base for wizard pages that admits any logged-in user, replacing whatever access check
 * DefaultCultureSequencePage applies.
 */
using SelleZo.Sequence.Controls;
using SelleZo.Sequence.Design.Web.UI.Skins;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI
{
    public abstract class SystemDefinitionObjectWizard : DefaultCultureSequencePage
    {
        protected override bool IsAccessAllowed()
        {
            return this.IsLoggedIn();
        }
    }
}

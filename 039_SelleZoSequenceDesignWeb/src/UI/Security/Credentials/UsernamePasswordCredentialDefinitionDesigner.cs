/*
 * Designer for username/password credential definitions. It reports a fixed 350-pixel width and,
 * for every view type, loads the username/password editor user control through the
 * IControlLoaderService it gets from ServiceProvider, so SetProvider must have been called first.
 */
using System.Drawing.Design;
using SelleZo.Sequence.ComponentModel;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Drawing;

namespace SelleZo.Sequence.Design.Web.UI.Security.Credentials
{
    public class UsernamePasswordCredentialDefinitionDesigner : CredentialDesigner<UsernamePasswordCredentialDefinition>
    {
        protected override Unit Width
        {
            get { return Unit.Pixel(350); }
        }

        protected override object GetView(WebDesignerWindowType viewType)
        {
            return ((IControlLoaderService)ServiceProvider.GetService(typeof(IControlLoaderService))).LoadControl("~/Web/UI/Security/Credentials/UsernamePasswordCredentialEditor.ascx");
        }

    }
}

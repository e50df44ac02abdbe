/*
 * Supplies the web designer for the email listener command: it loads a user control only for the
 * View window type and returns null for any other.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Jobs.Design.Web;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Web
{
    public sealed class EmailListenerCommandWebDesigner : CommandWebDesigner<EmailListenerCommand>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.View)
            {
                IControlLoaderService loader = Host.GetService<IControlLoaderService>();
                return loader.LoadControl(@"~/Web/UI/EmailListener/EmailListenerCommandDesignerView.ascx");
            }

            return null;
        }
    }
}

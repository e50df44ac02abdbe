/*
 * Web designers for Command objects. The generic abstract base only restricts T to Command or a
 * subclass, and the concrete designer shows CommandDesignerView.ascx for the View window and
 * nothing for any other window type.
 */
using System.Dynamic;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Jobs.Design.Web
{
    public abstract class CommandWebDesigner<T> : WebDesigner<T>
        where T : Command
    {
    }

    public class CommandWebDesigner : CommandWebDesigner<Command>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.View)
            {
                return this.Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Jobs/CommandDesignerView.ascx");
            }

            return null;
        }
    }
}

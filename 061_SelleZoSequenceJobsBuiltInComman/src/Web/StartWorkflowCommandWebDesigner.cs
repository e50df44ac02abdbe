/*
 * Supplies the web designer for StartWorkflowCommand: for the View window type it loads the
 * designer user control through the host's control loader service, and for any other window type
 * it returns null, meaning no view.
 */
using System.Web;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Jobs.Design;
using SelleZo.Sequence.Jobs.Design.Web;

namespace SelleZo.Sequence.Jobs.BuiltInCommands.Design.Web
{
    public sealed class StartWorkflowCommandWebDesigner : CommandWebDesigner<StartWorkflowCommand>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            switch (viewType)
            {
                case WebDesignerWindowType.View:
                    var controlLoader = Host.GetService<IControlLoaderService>();
                    return controlLoader.LoadControl("~/Web/UI/Jobs/BuiltInCommands/StartWorkflowCommandDesignerView.ascx");

                default:
                    break;
            }

            return null;
        }
    }
}

/*
 * Supplies the designer view for a hot-operation solution: the configuration wizard control for
 * the wizard window, loaded through the host's control loader, and null for other window types.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.HotOperations.Design.Web
{
    public sealed class HotOperationSolutionDesigner : WorkflowElementWebDesigner<HotOperationSolution>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return this.Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/HotOperations/Solutions/HotOperationSolutionConfigurationWizard.ascx");
            }

            return null;
        }
    }
}

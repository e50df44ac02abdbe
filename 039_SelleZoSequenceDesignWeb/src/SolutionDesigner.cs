/*
 * Web designer for Solution components. It offers the solution configuration control as its
 * designer-window view and no other views.
 */
using System.Web;

using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.ComponentModel;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Design.Web
{
    public class SolutionDesigner : WorkflowElementWebDesigner<Solution>
    {
        public override object GetView(WebDesignerWindowType viewType)
        {
            if (viewType == WebDesignerWindowType.DesignerWindow)
            {
                return this.Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Solutions/SolutionConfiguration.ascx");
            }
            // Every window type other than DesignerWindow has no view.
            return null;
        }
    }
}

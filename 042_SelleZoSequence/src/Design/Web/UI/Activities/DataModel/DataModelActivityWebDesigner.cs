using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;

namespace SelleZo.Sequence.Design.Web.UI.Activities.DataModel
{
    /// <summary>
    /// Represents the <see cref="Activity"/> <see cref="SelleZo.Sequence.Design.Web.IComponentWebDesigner"/>.
    /// </summary>
    public class DataModelActivityWebDesigner : WorkflowElementWebDesigner<Activity>
    {
        public DataModelActivityWebDesigner()
        {
        }

        /// <summary>
        /// Gets the view for the specified window type.
        /// </summary>
        /// <param name="viewType">The type of the window.</param>
        /// <returns>The view control, or <c>null</c> if there is no view for the window type.</returns>
        public override object GetView(WebDesignerWindowType viewType)
        {
            // Only the Design window has a view. Any other window type gets null.
            if (viewType == WebDesignerWindowType.DesignerWindow)
            {
                return Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Extensions/Activities/DataModel/DataModelActivityWizard.ascx");
            }

            return null;
        }
    }
}

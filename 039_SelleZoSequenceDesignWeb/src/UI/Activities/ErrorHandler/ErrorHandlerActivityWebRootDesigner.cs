/*
 * Root designer whose edit context submits data table changes but not changes to the definition,
 * and otherwise uses the base class's edit context unchanged.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.Activities.ErrorHandler
{
    public class ErrorHandlerActivityWebRootDesigner : ActivityWebRootDesigner
    {
        public override IComponentEditContext RequestEditContext(out Activity component)
        {
            var editContext = base.RequestEditContext(out component);
            editContext.SubmitChangesOptions.ApplyDefinitionChanges = false;
            editContext.SubmitChangesOptions.ApplyDataTableChanges = true;

            // Apply data changes always

            return editContext;
        }

        public ErrorHandlerActivityWebRootDesigner() : base() { }
    }
}

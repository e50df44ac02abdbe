/*
 * Root designer for the join activity that takes the base edit context and reconfigures it, so
 * that submitting applies data table changes but not definition changes; the component comes from
 * the base call.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.Activities.JoinAnd;

    namespace SelleZo.Sequence.Design.Web.UI.Activities.JoinAnd
{
    public class JoinActivityWebRootDesigner : ActivityWebRootDesigner
    {
        public override IComponentEditContext RequestEditContext(out Activity component)
        {
            IComponentEditContext context = base.RequestEditContext(out component);
            context.SubmitChangesOptions.ApplyDefinitionChanges = false;
            context.SubmitChangesOptions.ApplyDataTableChanges = true;
            return context;
        }
    }
}

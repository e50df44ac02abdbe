/*
 * Root designer for Activity components, with no behaviour of its own.
 */
namespace SelleZo.Sequence.Design.Web
{
    public class ActivityWebRootDesigner : WorkflowElementWebRootDesigner<Activity>
    {
    }
}

/*
 * Web designer for Activity components, with no behaviour of its own.
 */
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Design.Web
{
    public class ActivityWebDesigner : WorkflowElementWebDesigner<Activity>
    {
    }
}

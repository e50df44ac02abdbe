/*
 * Root designer for Solution components, with no behaviour beyond its generic base.
 */
using System.Web;

using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web
{
    public class SolutionRootDesigner : WorkflowElementWebRootDesigner<Solution>
    {
    }
}

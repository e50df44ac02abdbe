/*
 * Declares a page that exposes the workflow it edits.
 */
namespace SelleZo.Sequence.Design.Web.UI
{
    using SelleZo.Sequence;

    public interface IWorkflowPage
    {
        // Properties
        SelleZo.Sequence.Workflow Workflow { get; }
    }
}

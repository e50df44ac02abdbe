/*
 * Declares a page that exposes the activity it edits.
 */
namespace SelleZo.Sequence.Design.Web.UI
{
    public interface IActivityPage
    {
        // Properties
        SelleZo.Sequence.Activity Activity { get; }
    }
}

/*
 * Creates a SequencePageAdapter for a given SequencePageBase page.
 */
namespace SelleZo.Sequence.Web.UI
{
    public interface ISequencePageAdapterFactory
    {
        SequencePageAdapter CreateAdapter(SequencePageBase page);
    }
}

/*
 * Declares the delegate types for form document fragment, loading, change, element and rename
 * events, each taking a sender and the matching event arguments class.
 */
namespace SelleZo.Sequence.Forms.Design
{
    internal delegate void FormDocumentFragmentEventHandler(object sender, FormDocumentFragmentEventArgs e);
    internal delegate void FormDocumentFragmentLoadedEventHandler(object sender, FormDocumentFragmentLoadedEventArgs e);
    internal delegate void FormElementChangedEventHandler(object sender, FormElementChangedEventArgs e);
    internal delegate void FormElementEventHandler(object sender, FormElementEventArgs e);
    internal delegate void FormElementRenameEventHandler(object sender, FormElementRenameEventArgs e);
}

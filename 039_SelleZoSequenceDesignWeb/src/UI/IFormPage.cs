/*
 * Declares a page that exposes the form it edits.
 */
namespace SelleZo.Sequence.Design.Web.UI
{
    using SelleZo.Sequence.Forms;

    public interface IFormPage
    {
        // Properties
        SelleZo.Sequence.Forms.Form Form { get; }
    }
}

/*
 * Declares an internal service that loads a form or a form field.
 */
namespace SelleZo.Sequence.Design.Web.UI.Forms
{
    using SelleZo.Sequence.Forms;

    internal interface IFormLoaderService
    {
        // Methods
        FormField LoadField();
        Form LoadForm();
    }
}

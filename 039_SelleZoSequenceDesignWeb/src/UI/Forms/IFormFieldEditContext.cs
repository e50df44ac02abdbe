/*
 * Declares a disposable edit context for one form field, with validation and submission of
 * changes.
 */
namespace SelleZo.Sequence.Design.Web.UI.Forms
{
    using SelleZo.Sequence.Forms;
    using System;

    public interface IFormFieldEditContext : IDisposable
    {
        // Methods
        void Validate();
        void SubmitChanges();

        // Properties
        SelleZo.Sequence.Forms.FormField Field { get; }
    }
}

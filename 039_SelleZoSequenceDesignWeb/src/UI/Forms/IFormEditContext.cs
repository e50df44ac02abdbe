/*
 * Declares a disposable edit context for a form, with validation and submission of changes.
 */
namespace SelleZo.Sequence.Design.Web.UI.Forms
{
    using SelleZo.Sequence.Forms;
    using System;

    public interface IFormEditContext : IDisposable
    {
        // Methods
        void Validate();
        void SubmitChanges();

        // Properties
        SelleZo.Sequence.Forms.Form Form { get; }
    }
}

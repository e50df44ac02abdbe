/*
 * Declares user-interface actions for a designer page: redirect to the access-denied page, report
 * errors from an exception, a message or both, and show plain messages.
 */
namespace SelleZo.Sequence.Design.Web
{
    using System;

    public interface IUIService
    {
        // Methods
        void RedirectToAccessDeniedPage();
        void ShowError(System.Exception ex);
        void ShowError(string message);
        void ShowError(System.Exception ex, string message);
        void ShowMessage(string message);
    }
}

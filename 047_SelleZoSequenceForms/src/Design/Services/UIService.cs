/*
 * Implements IUIService with every member, including the Styles getter, throwing the not-supported
 * exception that ThrowUtil builds from the current method. Code that gets this service from the
 * designer host cannot show dialogs, messages, errors or tool windows through it.
 */
namespace SelleZo.Sequence.Forms.Design.Services
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using SelleZo.Sequence.Forms.Design.Utility;

    internal sealed class UIService : IUIService
    {
        internal UIService()
        {
        }

        bool IUIService.CanShowComponentEditor(object component)
        {
            // MethodBase.GetCurrentMethod passes this explicit interface member to ThrowUtil, so
            // the exception is built for the member that was called.
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        IWin32Window IUIService.GetDialogOwnerWindow()
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        void IUIService.SetUIDirty()
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        bool IUIService.ShowComponentEditor(object component, IWin32Window parent)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// The form is never shown; the call throws before any DialogResult exists.
        /// </summary>
        DialogResult IUIService.ShowDialog(Form form)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// All three ShowError overloads throw, so reporting an error through this service raises a
        /// new exception.
        /// </summary>
        void IUIService.ShowError(Exception ex, string message)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        void IUIService.ShowError(Exception ex)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        void IUIService.ShowError(string message)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        DialogResult IUIService.ShowMessage(string message, string caption, MessageBoxButtons buttons)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        void IUIService.ShowMessage(string message, string caption)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        void IUIService.ShowMessage(string message)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        bool IUIService.ShowToolWindow(Guid toolWindow)
        {
            throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
        }

        IDictionary IUIService.Styles
        {
            get
            {
                // Even reading the property throws, so code that only looks up styles fails as
                // well.
                throw ThrowUtil.NotSupported(MethodBase.GetCurrentMethod());
            }
        }
    }
}

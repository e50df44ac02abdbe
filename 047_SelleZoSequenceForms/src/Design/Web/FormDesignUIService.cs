/*
 * IUIService for a browser-hosted designer that has no windows. Errors and messages are stored as
 * a notification on the current thread's FormDesignSession instead of being shown. They reach the
 * client through the response's Notification. Each call overwrites the previous notification, so
 * only the last one is kept. Members that need a window, a dialog or styles always throw
 * NotSupported, and so do the message and error calls when no session is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SelleZo.Sequence.Forms.Design.Utility;

namespace SelleZo.Sequence.Forms.Design.Web
{
	internal class FormDesignUIService : IUIService
	{
		/// <summary>
		/// One shared instance serves all threads; it keeps no state of its own, so every call goes
		/// through the thread's current session.
		/// </summary>
		private static IUIService instance = new FormDesignUIService();

		internal FormDesignUIService()
		{
		}

		internal static IUIService Instance
		{
			get
			{
				return instance;
			}
		}

		IDictionary IUIService.Styles
		{
			get { throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod()); }
		}

		/// <summary>
		/// The explicit message wins. The exception's message is used only when message is null or
		/// empty, for example ShowError(ex) passes null, so ex.Message is shown.
		/// </summary>
		private bool TryShowError(Exception ex, string message)
		{
			var messageToShow = message;
			if (string.IsNullOrEmpty(messageToShow) && ex != null)
			{
				messageToShow = ex.Message;
			}
			return TryShowNotification(new FormDocumentNotification(messageToShow, FormDocumentNotificationType.Error));
		}

		private bool TryShowMessage(string message)
		{
			return TryShowNotification(new FormDocumentNotification(message, FormDocumentNotificationType.Error));
		}

		/// <summary>
		/// Returns false when no session is active on this thread; callers turn that into a
		/// NotSupported exception.
		/// </summary>
		private bool TryShowNotification(FormDocumentNotification notification)
		{
			var session = FormDesignSession.Current;
			if (session != null)
			{
				session.Notification = notification;
				return true;
			}
			return false;
		}

		bool IUIService.CanShowComponentEditor(object component)
		{
			throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
		}

		System.Windows.Forms.IWin32Window IUIService.GetDialogOwnerWindow()
		{
			throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
		}

		void IUIService.SetUIDirty()
		{
			throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
		}

		bool IUIService.ShowComponentEditor(object component, System.Windows.Forms.IWin32Window parent)
		{
			throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
		}

		System.Windows.Forms.DialogResult IUIService.ShowDialog(System.Windows.Forms.Form form)
		{
			throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
		}

		/// <summary>
		/// All three ShowError overloads feed TryShowError and produce an Error notification.
		/// </summary>
		void IUIService.ShowError(Exception ex, string message)
		{
			if (!TryShowError(ex, message))
			{
				throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
			}
		}

		void IUIService.ShowError(Exception ex)
		{
			if (!TryShowError(ex, null))
			{
				throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
			}
		}

		void IUIService.ShowError(string message)
		{
			if (!TryShowError(null, message))
			{
				throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
			}
		}

		System.Windows.Forms.DialogResult IUIService.ShowMessage(string message, string caption, System.Windows.Forms.MessageBoxButtons buttons)
		{
			throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
		}

		/// <summary>
		/// Caption is not part of the notification; only the message is stored, as an Information
		/// notification.
		/// </summary>
		void IUIService.ShowMessage(string message, string caption)
		{
			if (!TryShowNotification(new FormDocumentNotification(message, FormDocumentNotificationType.Information)))
			{
				throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
			}
		}

		void IUIService.ShowMessage(string message)
		{
			if (!TryShowNotification(new FormDocumentNotification(message, FormDocumentNotificationType.Information)))
			{
				throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
			}
		}

		bool IUIService.ShowToolWindow(Guid toolWindow)
		{
			throw ThrowUtil.NotSupported(MethodInfo.GetCurrentMethod());
		}
	}
}

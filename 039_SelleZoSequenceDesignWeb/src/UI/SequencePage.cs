/*
 * Base page for the design web. It refuses requests without an authenticated user or outside a
 * licensing application, admits only admins or developers, and sets the globalization context from
 * the current user's culture. It also serves as a service provider: its own lazily built container
 * holds the page itself, as IUIService and IControlLoaderService, plus the engine, and the engine
 * is asked for anything the container lacks. Errors and messages reported through IUIService
 * become a delayed browser alert registered as a startup script.
 */
using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Resources;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Globalization;
namespace SelleZo.Sequence.Design.Web.UI
{
	/// <summary>
	/// Base class for all custom pages within the web.
	/// </summary>
	public class SequencePage : SecuredSequencePageBase, IServiceProviderEx, IControlLoaderService, IUIService
	{
		private ServiceContainer serviceContainer;
		protected internal ServiceContainer ServiceContainer
		{
			get
			{
				// Built on first use and kept for the page's lifetime; controls that ask for
				// IUIService or IControlLoaderService reach the explicit implementations below.
				if (serviceContainer == null)
				{
					serviceContainer = new ServiceContainer();
					serviceContainer.AddService(typeof(IUIService), this);
					serviceContainer.AddService(typeof(IControlLoaderService), this);
					serviceContainer.AddService(typeof(IWorkflowEngine), Engine);
				}

				return serviceContainer;
			}
		}

		protected override void InitializeCulture()
		{
            var user = Engine.GetCurrentUser();
            if (user != null)
            {
                var cultureInfo = user.OriginalUserInfo.Culture;

                // Only these three cultures are kept; any other, for example fr-FR, falls back to
                // en-GB. With no current user nothing is set here.
                if (cultureInfo.Name != "he-IL" && cultureInfo.Name != "en-GB" && cultureInfo.Name != "en-US")
                    cultureInfo = GlobalizationInfo.CreateCulture("en-GB");

                GlobalizationContext.Create(cultureInfo, cultureInfo);
            }
		}

		protected override void OnError(EventArgs e)
		{
			// Response.Redirect and Response.End abort the thread. Clearing that error stops it
			// from being reported as a page failure.
			if (Context.Error is ThreadAbortException)
			{
				Context.ClearError();
				return;
			}
			base.OnError(e);
		}

		protected override void OnInit(EventArgs e)
		{
			if (CurrentUser == null)
			{
				throw ThrowUtil.AuthenticatedUserExpected();
			}

			// Outside design mode the running HttpApplication must implement ILicenseProvider, so
			// without it every page load fails here.
			if (!DesignMode && !(Context.ApplicationInstance is ILicenseProvider))
			{
				throw new ApplicationException(DesignRs.ExLicensedEnvironmentExpected);
			}

			base.OnInit(e);
		}

		protected override bool IsAccessAllowed()
		{
			return IsAdminOrDeveloper();
		}

		public T GetService<T>()
		{
			// Gives default(T) when neither the container nor the engine has the service; a
			// registered service of another type throws InvalidCastException.
			object service = GetService(typeof(T));
			if (service != null)
				return (T)service;

			return default(T);
		}

		public virtual object GetService(Type serviceType)
		{
			object service = ServiceContainer.GetService(serviceType);

			// The engine is only a fallback, so a service in the page container shadows an engine
			// service of the same type.
			if (service == null)
				service = Engine.GetService(serviceType);

			return service;
		}

		void IUIService.ShowError(Exception ex)
		{
			ShowError(ex, ex.Message);
		}

		void IUIService.ShowError(string message)
		{
			ShowError(null, message);
		}

		void IUIService.ShowError(Exception ex, string message)
		{
			ShowError(ex, message);
		}

		void IUIService.ShowMessage(string message)
		{
			ShowMessage(message);
		}

		void IUIService.RedirectToAccessDeniedPage()
		{
			RedirectToErrorPageWhenNoSufficientPermissions();
		}

		/// <summary>
		/// The exception is ignored; only the message text reaches the user.
		/// </summary>
		private void ShowError(Exception ex, string message)
		{
			ShowMessage(message);
		}

		private void ShowMessage(string message)
		{
			string text = message == null
				? String.Empty
				: message;
			// Text over 1024 characters is cut to 1020 plus a newline and "...", 1024 in all. A
			// 2000-character message, for example, shows its first 1020 characters.
			if (text.Length > 1024)
			{
				text = text.Substring(0, 1020) + "\n...";
			}
			// The key is the hash of the untruncated message. Registering the same message twice
			// in one request therefore gives one alert.
			string key = (message == null ? String.Empty : message).GetHashCode().ToString(CultureInfo.InvariantCulture);
			// During partial postbacks only scripts registered through ScriptManager reach the
			// browser, so it is used whenever the page has one.
			if (ScriptManager.GetCurrent(this) != null)
			{
				ScriptManager.RegisterStartupScript(this, typeof(Control), key, String.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", JsUtil.EncloseJsValueString(text)), true);
			}
			else
			{
				ClientScript.RegisterStartupScript(typeof(Page), key, String.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", JsUtil.EncloseJsValueString(text)), true);
			}
		}

		Control IControlLoaderService.LoadControl(string virtualPath)
		{
			return LoadControl(virtualPath);
		}

		Control IControlLoaderService.LoadControl(Type t, object[] parameters)
		{
			return LoadControl(t, parameters);
		}
        /// <summary>
        /// return the date format of the culture
        /// </summary>
        /// <param name="date">the date</param>
        /// <returns>date format of the culture</returns>
        public string ConvertDateToString(DateTime date)
        {
            // Uses the DateFormat of GlobalizationInfo.Current rather than the thread culture's
            // pattern.
            return date.ToString(GlobalizationInfo.Current.DateFormat);
        }
	}
}

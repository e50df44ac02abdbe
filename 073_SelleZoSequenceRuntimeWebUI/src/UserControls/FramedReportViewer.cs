/*
 * Shows a server-side report in a ReportViewer inside an UpdatePanel, in remote processing mode,
 * and passes filter values to it as report parameters. Settings and flags are kept in view state.
 * Changing the report file, server, parameter display or filter data clears an Initialized flag,
 * and the next PreRender then reconfigures the viewer. A separate flag records whether the current
 * filter data has already been sent, so parameters are re-sent only on the first load or after the
 * data changed. A nested credentials class supplies Windows or basic credentials, or forwards the
 * forms-authentication cookie, to the report server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Reporting.WebForms;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Runtime.Web.UI.UserControls
{
    public class FramedReportViewer : PortalBaseUserControl
	{
		/// <summary>
		/// Handed to the viewer on each reconfiguration. It reads the current HttpContext each time
		/// the viewer asks for credentials.
		/// </summary>
		[Serializable]
		private sealed class ReportServerCredentials : IReportServerCredentials
		{

			public WindowsIdentity ImpersonationUser
			{
				get { return null; }
			}

			public ICredentials NetworkCredentials
			{
				get
				{
					// Requests not authenticated with Basic authentication use the process's
					// default credentials. Basic requests reuse the user name and password the
					// client sent.
					if (!"BASIC".Equals(HttpContext.Current.User.Identity.AuthenticationType, StringComparison.OrdinalIgnoreCase))
						return CredentialCache.DefaultCredentials;

					string user = HttpContext.Current.Request.ServerVariables["AUTH_USER"];
					string password = HttpContext.Current.Request.ServerVariables["AUTH_PASSWORD"];
					string domain = "";

					int pos = user.IndexOf('\\');
					if (pos > 0)
					{
						domain = user.Substring(0, pos);
						user = user.Substring(pos + 1);

						if (".".Equals(domain, StringComparison.OrdinalIgnoreCase))
							domain = "";
					}

					return new NetworkCredential(user, password, domain);
				}
			}

			public int Timeout
			{
				get { return -1; }
			}

			public static bool GetFormsCredentials(out Cookie authCookie)
			{
				authCookie = null;

				HttpCookie cookie = null;
				if (!string.IsNullOrEmpty(FormsAuthentication.FormsCookieName))
				{
					// The cookie is looked up only when a forms cookie name is configured. When it
					// is found, it is returned for the viewer to send and the method returns true.
					cookie = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName];
				}

				if (cookie != null)
				{
					authCookie = TranslateCookie(cookie);
					return true;
				}

				return false;
			}

			public bool GetFormsCredentials(out Cookie authCookie,
				out string formsUser, out string formsPassword, out string formsAuthority)
			{
				formsUser = formsPassword = formsAuthority = null;

				// The user, password and authority outputs are always null, so forms login relies
				// only on the cookie.
				return GetFormsCredentials(out authCookie);
			}

			private static Cookie TranslateCookie(HttpCookie webCookie)
			{
				if (webCookie == null)
				{
					return null;
				}
				Cookie cookie = new Cookie(webCookie.Name, webCookie.Value);
				if (webCookie.Domain == null)
				{
					// An HttpCookie without a domain takes the server name, so the translated
					// cookie has a host to match.
					cookie.Domain = HttpContext.Current.Request.ServerVariables["SERVER_NAME"];
				}
				cookie.Expires = webCookie.Expires;
				cookie.Path = webCookie.Path;
				cookie.Secure = webCookie.Secure;
				return cookie;
			}
		}
		private const string ServerPathParamater = "ServerPath";
        private const string DateFormatParamater = "DateFormat";
        private const string UserIdParamater = "UserId";

        protected UpdatePanel UpdatePanel1;
        protected ReportViewer reportViewer;

        private ReportParameterInfoCollection reportParameterCollection;

        public string ReporFile
        {
            get { return (ViewState["ReporFile"] ?? string.Empty).ToString(); }
            set
            {
                // Any change to the report file resets Initialized, so the viewer is pointed at
                // the new path at the next PreRender.
                OnChangeProperty(ViewState["ReporFile"], value);
                ViewState["ReporFile"] = value;
            }
        }

        public Uri ServerReport
        {
            get { return ViewState["ServerReport"] as Uri; }
            set
            {
                OnChangeProperty(ViewState["ServerReport"], value);
                ViewState["ServerReport"] = value;
            }
        }


        public Unit Width
        {
            get { return (Unit)ViewState["Width"]; }
            set
            {
                ViewState["Width"] = value;
            }
        }

        public Unit Height
        {
            get { return (Unit)ViewState["Height"]; }
            set
            {
                ViewState["Height"] = value;
            }
        }

        public string TriggerControlId
        {
            get { return (ViewState["TriggerControlId"] ?? string.Empty).ToString(); }
            set { ViewState["TriggerControlId"] = value; }
        }


        public int UserId
        {
            get
            {
                int result = 0;
                if (ViewState[UserIdParamater] != null)
                {
                    // A missing or unparsable value yields 0, which is then sent as the UserId
                    // parameter.
                    int.TryParse(ViewState[UserIdParamater].ToString(), out result);
                }
                return result;
            }
            set
            {
                ViewState[UserIdParamater] = value;
            }
        }

        public bool ShowParameters
        {
            get
            {
                // Parameters are shown by default. A stored value that does not parse as a boolean
                // reads as false.
                if (ViewState["ShowParameters"] == null)
                {
                    return true;
                }
                bool showParameters;
                bool.TryParse(ViewState["ShowParameters"].ToString(), out showParameters);
                return showParameters;
            }
            set
            {
                OnChangeProperty(ViewState["ShowParameters"], value);
                ViewState["ShowParameters"] = value;
            }
        }

        public IDictionary<string, object> FilterData
        {
            get { return ViewState["FilterData"] as IDictionary<string, object>; }
            set
            {

                // On the first assignment, IsParametersLoaded is set to false so that parameters
                // get sent. Later assignments compare with the stored data. Equal data marks the
                // parameters as already loaded, and different data also clears Initialized so the
                // viewer is reconfigured.
                if (ViewState["FilterData"] == null)
                {
                    IsParametersLoaded = false;
                }
                else
                {
                    IDictionary<string, object> d = ViewState["FilterData"] as IDictionary<string, object>;
                    if (d != null)
                    {
                        IsParametersLoaded = DictionaryEqual(d, value);
                        if (!IsParametersLoaded) Initialized = false;
                    }
                }

                ViewState["FilterData"] = value;
            }
        }

        private bool IsParametersLoaded
        {
            get
            {
                if (ViewState["IsParametersLoaded"] == null)
                {
                    return false;
                }
                bool isParametersLoaded;
                bool.TryParse(ViewState["IsParametersLoaded"].ToString(), out isParametersLoaded);
                return isParametersLoaded;
            }
            set { ViewState["IsParametersLoaded"] = value; }
        }

        private bool Initialized
        {
            get
            {
                if (ViewState["Initialized"] != null)
                {
                    bool defaultViewOnly;
                    bool.TryParse(ViewState["Initialized"].ToString(), out defaultViewOnly);
                    return defaultViewOnly;
                }
                return false;
            }
            set
            {
                ViewState["Initialized"] = value;
            }
        }

        private ReportParameterInfoCollection ReportParameterCollection
        {
            get
            {
                // Parameter definitions are fetched from the report server once and then reused.
                // Reinitialization clears the cache so that a new report's parameters are fetched.
                if (reportParameterCollection == null && reportViewer != null && reportViewer.ServerReport != null)
                {
                    reportParameterCollection = reportViewer.ServerReport.GetParameters();
                }
                return reportParameterCollection;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // An asynchronous trigger on the named control's Click event refreshes UpdatePanel1
            // without a full page postback.
            if (TriggerControlId != string.Empty)
            {
                var aptGenericColumn = new AsyncPostBackTrigger();
                aptGenericColumn.ControlID = TriggerControlId;
                aptGenericColumn.EventName = "Click";
                UpdatePanel1.Triggers.Add(aptGenericColumn);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Reconfiguration runs only when a tracked property or the filter data changed since
            // the last run. Clearing IsParametersLoaded ensures the new report receives its
            // parameters.
            if (!Initialized)
            {
                reportViewer.ProcessingMode = ProcessingMode.Remote;
                reportViewer.ServerReport.ReportServerUrl = ServerReport;
                reportViewer.ServerReport.ReportPath = ReporFile;
                reportViewer.ServerReport.ReportServerCredentials = new ReportServerCredentials();
                reportViewer.AsyncRendering = true;
                reportViewer.PromptAreaCollapsed = true;
                reportViewer.ShowParameterPrompts = ShowParameters;
                reportViewer.ShowPromptAreaButton = ShowParameters;
                reportParameterCollection = null;
                IsParametersLoaded = false;
                Initialized = true;
            }

            // Parameters are sent on the first load, or on a postback only when the filter data
            // changed or the viewer was reinitialized.
            if (!IsPostBack || !IsParametersLoaded)
            {
                // With no filter data, no parameters are sent at all, including the defaults
                // below.
                if (FilterData != null)
                {

                    foreach (var item in FilterData)
                    {
                        SetParameter(item.Key, item.Value);
                    }

                    // The defaults are added only when the filter data lacks a key with the same
                    // name, ignoring case. For example, data containing "dateformat" keeps its own
                    // value instead of the culture's date format.
                    if (!FilterData.Any(fd => string.Equals(fd.Key, ServerPathParamater, StringComparison.OrdinalIgnoreCase)))
                    {
                        SetParameter(ServerPathParamater, string.Format("http://{0}/", Page.Request.Url.Authority));
                    }
                    if (!FilterData.Any(fd => string.Equals(fd.Key, DateFormatParamater, StringComparison.OrdinalIgnoreCase)))
                    {
                        SetParameter(DateFormatParamater, GlobalizationInfo.Current.DateFormat);
                    }
                    if (!FilterData.Any(fd => string.Equals(fd.Key, UserIdParamater, StringComparison.OrdinalIgnoreCase)))
                    {
                        SetParameter(UserIdParamater, UserId);
                    }
                }
            }
            // Set unconditionally, so later postbacks with unchanged data skip sending parameters
            // again.
            IsParametersLoaded = true;
        }


        private void SetParameter(string key, object value)
        {
            ReportParameter param = CreateReportParameter(key, value);
            if (param != null)
            {
                reportViewer.ServerReport.SetParameters(param);
            }
        }

        private ReportParameter CreateReportParameter(string key, object value)
        {
            // Names are matched to the report's parameters ignoring case, and the server's own
            // spelling is used. Keys the report does not define return null and are skipped. A
            // null value is sent as an empty string.
            ReportParameterInfo paramInfo = ReportParameterCollection.FirstOrDefault(rp => string.Equals(rp.Name, key, StringComparison.OrdinalIgnoreCase));
            if (paramInfo != null)
            {
                return new ReportParameter(paramInfo.Name, (value ?? string.Empty).ToString());
            }

            return null;
        }


        private bool DictionaryEqual<TKey, TValue>(IDictionary<TKey, TValue> first, IDictionary<TKey, TValue> second)
        {
            // Two dictionaries are equal when they have the same count and each key of the first
            // is in the second with an equal value. For example, {A:1} and {A:2} differ, while
            // {A:1,B:2} equals {B:2,A:1}. Lookup uses the second dictionary's key comparer.
            if (first == second) return true;
            if ((first == null) || (second == null)) return false;
            if (first.Count != second.Count) return false;

            var comparer = EqualityComparer<TValue>.Default;

            foreach (var kvp in first)
            {
                TValue secondValue;
                if (!second.TryGetValue(kvp.Key, out secondValue)) return false;
                if (!comparer.Equals(kvp.Value, secondValue)) return false;
            }
            return true;
        }


        private void OnChangeProperty<T>(object oldValue, T newValue)
        {
            try
            {
                // Going from null to a value counts as a change. Otherwise the old value is
                // converted to the new type and compared, so "/Sales" to "/Sales" keeps
                // Initialized and "/Sales" to "/Costs" clears it. Any conversion failure also
                // clears it.
                if (oldValue == null && newValue != null)
                {
                    Initialized = false;
                }
                else
                {
                    T oldVal = (T)Convert.ChangeType(oldValue, typeof(T));
                    if (!EqualityComparer<T>.Default.Equals(oldVal, newValue)) Initialized = false;
                }
            }
            catch
            {
                Initialized = false;
            }

        }
    }
}

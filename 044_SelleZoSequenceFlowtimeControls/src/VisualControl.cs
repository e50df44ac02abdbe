/*
 * Hosts a report viewer inside a widget. When a report server URL and report path are set, it
 * configures the viewer for remote processing and sends report parameters built from stored filter
 * dimensions and matching request parameters. Changing a public property or refreshing the viewer
 * clears the view-state Initialized flag and raises a per-request change flag. OnPreRender then
 * reconfigures the viewer, and on a postback it resends parameters only when that change flag is
 * set. Parameter errors are logged, not thrown. A nested credentials class supplies the
 * impersonated Windows identity, default network credentials and the forms authentication cookie
 * to the report server.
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
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Flowtime.Controls
{

    public class VisualControl : WidgetControl
    {
        /// <summary>
        /// Plain field, not view state, so it starts false on each request. NotifyPropertyChanged
        /// and the refresh handler set it so OnPreRender resends parameters on a postback.
        /// </summary>
        private bool change = false;

        #region Controls

        protected Panel visualPanel;

        protected ReportViewer reportViewer;

        #endregion

        #region Properties

        /// <summary>
        /// Remote processing is configured only when both this and ReportPath are non-empty.
        /// </summary>
        public string ReportServerUrl
        {
            get
            {
                return this.ViewState.Get<String>("ReportServerUrl");
            }
            set
            {
                if (this.ReportServerUrl != value)
                {
                    this.NotifyPropertyChanged("ReportServerUrl");
                }
                this.ViewState.Set<String>("ReportServerUrl", value);
            }
        }

        public string ReportPath
        {
            get
            {
                return this.ViewState.Get<String>("ReportPath");
            }
            set
            {
                if (this.ReportPath != value)
                {
                    this.NotifyPropertyChanged("ReportPath");
                }
                this.ViewState.Set<String>("ReportPath", value);
            }
        }

        

        [WidgetOption("title")]
        public String Title
        {
            get
            {
                return this.ViewState.Get<String>("Title");
            }
            set
            {
                if (this.Title != value)
                {
                    this.NotifyPropertyChanged("Title");
                }
                this.ViewState.Set<String>("Title", value);
            }
        }

        [WidgetOption("filterEvent")]
        public String FilterEventName
        {
            get
            {
                return this.ViewState.Get<String>("FilterEventName");
            }
            set
            {
                if (this.FilterEventName != value)
                {
                    this.NotifyPropertyChanged("FilterEventName");
                }
                this.ViewState.Set<String>("FilterEventName", value);
            }
        }

        [WidgetOption("showPager")]
        public bool ShowPager
        {
            get
            {
                return this.ViewState.Get<bool>("ShowPager", false);
            }
            set
            {
                if (this.ShowPager != value)
                {
                    this.NotifyPropertyChanged("ShowPager");
                }
                this.ViewState.Set<bool>("ShowPager", value);
            }
        }

        /// <summary>
        /// Text sent as the report's WidthParameter when the report declares one; the viewer's own
        /// size comes from ReportViewerWidth.
        /// </summary>
        public string ReportWidth
        {
            get
            {
                return this.ViewState.Get<String>("ReportWidth");
            }
            set
            {
                if (this.ReportWidth != value)
                {
                    this.NotifyPropertyChanged("ReportWidth");
                }
                this.ViewState.Set<String>("ReportWidth", value);
            }
        }

        public string ReportHeight
        {
            get
            {
                return this.ViewState.Get<String>("ReportHeight");
            }
            set
            {
                if (this.ReportHeight != value)
                {
                    this.NotifyPropertyChanged("ReportHeight");
                }
                this.ViewState.Set<String>("ReportHeight", value);
            }
        }


        /// <summary>
        /// Get&lt;Unit&gt; without a default returns default(Unit) when unset, which OnPreRender
        /// treats as "not set".
        /// </summary>
        public Unit ReportViewerHeight
        {
            get
            {
                return this.ViewState.Get<Unit>("ReportViewerHeight");
            }
            set
            {
                if (this.ReportViewerHeight != value)
                {
                    this.NotifyPropertyChanged("ReportViewerHeight");
                }
                this.ViewState.Set<Unit>("ReportViewerHeight", value);
            }
        }

        public Unit ReportViewerWidth
        {
            get
            {
                return this.ViewState.Get<Unit>("ReportViewerWidth");
            }
            set
            {
                if (this.ReportViewerWidth != value)
                {
                    this.NotifyPropertyChanged("ReportViewerWidth");
                }
                this.ViewState.Set<Unit>("ReportViewerWidth", value);
            }
        }
        
        /// <summary>
        /// Lazily created and kept in view state, so filters added to the returned list persist
        /// across postbacks.
        /// </summary>
        public List<FilterValues> Dimensions
        {
            get
            {
                if (this.ViewState["Dimensions"] == null)
                {
                    this.ViewState["Dimensions"] = new List<FilterValues>();
                }
                return this.ViewState.Get<List<FilterValues>>("Dimensions");
            }
        }

        

        /// <summary>
        /// The viewer's client id, used both as a widget option and inside the request parameter
        /// prefix read in OnPreRender.
        /// </summary>
        [WidgetOption("reportViewerId")]
        public string ReportViewerId
        {
            get
            {
                return reportViewer.ClientID;
            }
        }

        /// <summary>
        /// Persisted in view state; once true, later postbacks skip viewer configuration until a
        /// property change or report refresh resets it.
        /// </summary>
        private bool Initialized
        {
            get
            {
                return this.ViewState.Get<bool>("Initialized", false);
            }
            set
            {
                this.ViewState.Set<bool>("Initialized", value);
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Resets both flags before the base notification, so any change forces full
        /// reconfiguration and a parameter resend on this request.
        /// </summary>
        protected override void NotifyPropertyChanged(string propertyName)
        {
            this.Initialized = false;
            this.change = true;
            base.NotifyPropertyChanged(propertyName);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The prompt area, parameter prompts and the toolbar buttons and controls are hidden,
            // and rendering is synchronous.
            this.reportViewer.PromptAreaCollapsed = true;
            this.reportViewer.ShowParameterPrompts = false;
            this.reportViewer.ShowPromptAreaButton = false;
            this.reportViewer.ShowPrintButton = false;
            this.reportViewer.ShowRefreshButton = false;
            this.reportViewer.ShowZoomControl = false;
            this.reportViewer.ShowExportControls = false;
            this.reportViewer.ShowFindControls = false;
            this.reportViewer.ShowBackButton = false;
            this.reportViewer.PageCountMode = PageCountMode.Estimate;
            this.reportViewer.AsyncRendering = false;
            // Hooks refresh so a viewer refresh forces reconfiguration like a property change.
            this.reportViewer.ReportRefresh += OrReportViewerRefresh;
        }

        protected void OrReportViewerRefresh(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.change = true;
            this.Initialized = false;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Set on every request, outside the Initialized check, so ShowPager changes apply
            // immediately.
            this.reportViewer.ShowToolBar = this.ShowPager;

            if (!this.Initialized)
            {
                // Unset sizes come back as default(Unit); width then falls back to 100% while
                // height is left to the viewer.
                this.reportViewer.Width = ReportViewerWidth != default(Unit) ? ReportViewerWidth : Unit.Percentage(100);
                if (ReportViewerHeight != default(Unit)) this.reportViewer.Height = ReportViewerHeight; 

                // Without both values nothing is configured and Initialized stays false, so the
                // next pre-render tries again.
                if (!string.IsNullOrEmpty(ReportServerUrl) && !string.IsNullOrEmpty(ReportPath))
                {
                    this.reportViewer.ProcessingMode = ProcessingMode.Remote;
                    this.reportViewer.ServerReport.ReportServerUrl = new Uri(ReportServerUrl);
                    this.reportViewer.ServerReport.ReportPath = ReportPath;
                    this.reportViewer.ServerReport.ReportServerCredentials = new ReportServerCredentials();

                    // Parameters are built and sent on the first request, or on a postback only
                    // after a property change or report refresh during this request.
                    if (!this.IsPostBack || this.change)
                    {
                        // Works on a copy so request parameters are not added to the Dimensions
                        // list held in view state.
                        var dimensions = new List<FilterValues>();
                        dimensions.AddRange(this.Dimensions);

                        // Request keys are matched case-insensitively on the prefix parameter_
                        // plus the viewer client id plus an underscore; each matching key
                        // contributes one dimension.
                        foreach (var key in Request.Params.Keys.OfType<string>().Where(k => k.StartsWith("parameter_" + this.ReportViewerId + "_", StringComparison.OrdinalIgnoreCase)))
                        {
                            // Strips the prefix: its length is the client id plus 11 characters
                            // for "parameter_" and the trailing underscore. Example: client id rv1
                            // and key parameter_rv1_Region remove 3 + 11 = 14 characters, leaving
                            // Region.
                            string paramName = key.Substring((this.ReportViewerId.Length + 11), key.Length - (this.ReportViewerId.Length + 11));
                            // Values are split on semicolons, so a value of North;South yields two
                            // values.
                            dimensions.Add(new FilterValues(paramName, Request.Params[key].Split(';')));
                        }
                        try
                        {
                            // Asks the server for the report's declared parameters; any failure
                            // here or in SetParameters ends in the catch below.
                            ReportParameterInfoCollection parameters = this.reportViewer.ServerReport.GetParameters();
                            var rpToSet = new List<ReportParameter>();

                            // Height and width parameters are sent only when the report declares
                            // them and the matching string property is non-empty.
                            ReportParameterInfo rpi = parameters.FirstOrDefault(p => p.Name.Equals("HeightParameter", StringComparison.OrdinalIgnoreCase));
                            if (rpi != null && !string.IsNullOrEmpty(ReportHeight))
                                rpToSet.Add(new ReportParameter("HeightParameter", ReportHeight));

                            rpi = parameters.FirstOrDefault(p => p.Name.Equals("WidthParameter", StringComparison.OrdinalIgnoreCase));
                            if (rpi != null && !string.IsNullOrEmpty(ReportWidth))
                                rpToSet.Add(new ReportParameter("WidthParameter", ReportWidth));


                            foreach (var dimension in dimensions)
                            {
                                // Dimensions with no matching report parameter (matched
                                // case-insensitively) or with no values are skipped. The
                                // ReportParameter keeps the dimension's spelling of the name.
                                rpi = parameters.FirstOrDefault(p => p.Name.Equals(dimension.ParameterName, StringComparison.OrdinalIgnoreCase));

                                if (rpi != null && dimension.ParameterValues.Count > 0)
                                {
                                    var rp = new ReportParameter(dimension.ParameterName);
                                    if (rpi.MultiValue)
                                    {
                                        // Multi-value parameters take every string value; OfType
                                        // drops null and non-string entries.
                                        rp.Values.AddRange(dimension.ParameterValues.OfType<string>().ToArray());
                                    }
                                    else
                                    {
                                        // Single-value parameters use only the first value. A null
                                        // or empty first value becomes null when the parameter is
                                        // nullable; otherwise an empty one stays empty text when
                                        // blanks are allowed; anything else passes through
                                        // unchanged.
                                        if ((dimension.ParameterValues[0] == null || dimension.ParameterValues[0] == string.Empty) && rpi.Nullable)
                                        {
                                            rp.Values.Add(null);
                                        }
                                        else
                                        {
                                            if (dimension.ParameterValues[0] == string.Empty && rpi.AllowBlank)
                                            {
                                                rp.Values.Add(string.Empty);
                                            }
                                            else
                                            {
                                                rp.Values.Add(dimension.ParameterValues[0]);
                                            }
                                        }
                                    }
                                    rpToSet.Add(rp);
                                }
                            }
                            // Called even when the list is empty.
                            this.reportViewer.ServerReport.SetParameters(rpToSet);
                        }
                        catch (Exception ex)
                        {
                            // Exceptions are logged and swallowed. Initialized is still set below,
                            // so no new attempt is made until another change resets it.
                            DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                        }
                    }
                    // Reached whenever server URL and path are set, whether or not parameters were
                    // sent on this request.
                    this.Initialized = true;
                }

            }

            // Registered on every request, independent of Initialized.
            this.Page.ClientScript.RegisterClientScriptInclude("visualjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/visual.min.js"));

        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }

        protected static string GetReportDisplayName(object title)
        {
            // Returns the title's text, or an empty string for null or empty text.
            if (title != null && title.ToString() != string.Empty)
            {
                return title.ToString();
            }
            return string.Empty;
        }
        #endregion
        #region WidgetControl override

        protected override Panel ContainerPanel
        {
            get { return this.visualPanel; }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.Visual"; }
        }

        #endregion

        /// <summary>
        /// Handed to the viewer's server report in OnPreRender to authenticate calls to the remote
        /// report server.
        /// </summary>
        [Serializable]
        sealed class ReportServerCredentials : IReportServerCredentials
        {
            public WindowsIdentity ImpersonationUser
            {
                get
                {
                    try
                    {
                        // GetCurrent(true) returns null when the thread is not impersonating; any
                        // exception is also turned into null.
                        return WindowsIdentity.GetCurrent(true);
                    }
                    catch
                    {
                        return null;  // Use default identity.
                    }
                }
            }

            public ICredentials NetworkCredentials
            {
                get
                {
                    // The credentials of the process or impersonated account.
                    return CredentialCache.DefaultCredentials;
                }
            }

            public System.Int32 Timeout
            {
                get
                {
                    return -1;
                }
            }

            /// <summary>
            /// Looks up the forms authentication cookie in the current request. Returns false when
            /// no cookie name is configured or the request lacks that cookie; otherwise returns
            /// true with a converted cookie.
            /// </summary>
            public static bool GetFormsCredentials(out Cookie authCookie)
            {
                authCookie = null;
                HttpCookie cookie = null;
                if (!((FormsAuthentication.FormsCookieName == null) || (FormsAuthentication.FormsCookieName.Length == 0)))
                {
                    cookie = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName];
                }
                if (cookie != null)
                {
                    authCookie = TranslateCookie(cookie);
                    return true;
                }
                return false;
            }

            public bool GetFormsCredentials(out Cookie authCookie, out System.String formsUser, out System.String formsPassword, out System.String formsAuthority)
            {
                // Only the cookie is supplied; user name, password and authority are always null.
                formsUser = (formsPassword = (formsAuthority = null));
                return ReportServerCredentials.GetFormsCredentials(out authCookie);
            }

            private static Cookie TranslateCookie(HttpCookie webCookie)
            {
                if (webCookie == null)
                {
                    return null;
                }

                Cookie formsCookie = new Cookie(webCookie.Name, webCookie.Value);
                // A web cookie without a domain takes the request's server name as its domain.
                if (webCookie.Domain == null)
                {
                    formsCookie.Domain = HttpContext.Current.Request.ServerVariables["SERVER_NAME"];
                }
                formsCookie.Expires = webCookie.Expires;
                formsCookie.Path = webCookie.Path;
                formsCookie.Secure = webCookie.Secure;
                return formsCookie;
            }

        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Utility;
using System.Reflection;

namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// Base class for grid controls rendered as jQuery wideget in browser
    /// </summary>
    public abstract class WidgetControl : FlowtimeControl
    {
        /// <summary>
        /// Initializes a new instance of the widget control
        /// </summary>
        public WidgetControl() :
            base()
        {
            // Both collections are created here because NotifyPropertyChanged and SetOption can
            // run as soon as a property is set during initialization.
            options = new Dictionary<string, object>();
            propertiesChanged = new List<string>();
        }

        /// <summary>
        /// Records the changed property and notifies the base control
        /// </summary>
        /// <param name="propertyName">The name of the changed property</param>
        protected override void NotifyPropertyChanged(string propertyName)
        {
            // Duplicates are kept; GetPreparedOptions filters properties with Contains, so each
            // changed option is still sent only once.
            propertiesChanged.Add(propertyName);
            base.NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Culture name used to display the grid control, so that it mathces the surrounding UI kit, this property is optional and will be inherited by current thread culture.
        /// </summary>
        [WidgetOptionAttribute("culture")]
        public override string Culture
        {
            get { return base.Culture; }
            set
            {
                if (value != Culture)
                {
                    NotifyPropertyChanged("Culture");
                }
                base.Culture = value;
            }
        }

        /// <summary>
        /// UI Culture name used to display the grid control, so that it mathces the surrounding UI kit, this property is optional and will be inherited by current thread UI culture.
        /// </summary>
        [WidgetOptionAttribute("uiCulture")]
        public override string UICulture
        {
            get { return base.UICulture; }
            set
            {
                if (value != UICulture)
                {
                    NotifyPropertyChanged("UICulture");
                }
                base.UICulture = value;
            }
        }

        /// <summary>
        /// Gets or sets the server-relative URL that is used by client scripts to query for data. When left empty it will be calculated based on current page URL. Each request is automatically signed with an ANTI XSRF token.
        /// </summary>
        [WidgetOptionAttribute("serverRelativeUrl")]
        public override string ServerRelativeUrl
        {
            get { return base.ServerRelativeUrl; }
            set
            {
                if (value != ServerRelativeUrl)
                {
                    NotifyPropertyChanged("ServerRelativeUrl");
                }
                base.ServerRelativeUrl = value;
            }
        }

        /// <summary>
        /// Gets or sets the URI for the site. When left empty it will be calculated based on current page URL. Each request is automatically signed with an ANTI XSRF token.
        /// </summary>
        [WidgetOptionAttribute("siteUrl")]
        public override string SiteUrl
        {
            get { return base.SiteUrl; }
            set
            {
                if (value != SiteUrl)
                {
                    NotifyPropertyChanged("SiteUrl");
                }
                base.SiteUrl = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the UI uses LTR or RTL mode
        /// </summary>
        [WidgetOptionAttribute("ltr")]
        public override bool Ltr
        {
            get { return base.Ltr; }
            set
            {
                if (value != Ltr)
                {
                    NotifyPropertyChanged("Ltr");
                }
                base.Ltr = value;
            }
        }

        /// <summary>
        /// Unique instance id from wideget
        /// </summary>
        [WidgetOptionAttribute("instanceId")]
        protected string InstanceWidgetId
        {
            // Used as a global JavaScript variable name, so ClientID has to produce a valid
            // identifier, which is the case for the usual underscore-separated IDs.
            get { return ClientID + "instanace"; }
        }


        /// <summary>
        /// Gets the theme name used by instrances grid widget 
        /// </summary>
        [WidgetOptionAttribute("theme")]
        protected override string Theme
        {
            get
            {
                return base.Theme;
            }
        }

        /// <summary>
        /// Gets the browser offset in relation to the workspace server time (WFS).
        /// </summary>
        [WidgetOptionAttribute("timeZoneOffset")]
        protected override double TimeZoneOffset
        {
            get
            {
                return base.TimeZoneOffset;
            }
        }

        /// <summary>
        /// Token used to prevent against XSRF attacks. It is propagated to client-side
        /// where it is stored and added to each request as custom header that is
        /// manually added, because most popular JavaScript frameworks do not support
        /// request signing in a way that it can't be spoofed.
        /// </summary>
        [WidgetOptionAttribute("xsrfToken")]
        protected string XsrfToken
        {
            get
            {
                // A fresh token is generated on every read, including each time the options are
                // prepared.
                return new XsrfProtectionTokenGenerator()
                    .GetXsrfToken(true, Context, String.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the host URL.
        /// </summary>
        /// <remarks>
        /// When specified, it is used as base URL for the instance details and redirect requests.
        /// </remarks>
        [WidgetOptionAttribute("hostUrl")]
        public string HostUrl
        {
            // No default, so this stays null until it is set.
            get { return ViewState.Get<string>(nameof(HostUrl)); }
            set
            {
                if (value != HostUrl)
                {
                    NotifyPropertyChanged("HostUrl");
                }
                ViewState.Set<string>(nameof(HostUrl), value);
            }
        }


        #region Private Methods

        /// <summary>
        /// Grd full name correspond to wideget name from Flowtime JavaScript library. 
        /// </summary>
        protected virtual string WidgetFullName
        {
            // Derived controls must override this; an empty name would produce invalid script in
            // RegisterWidget.
            get { return String.Empty; }
        }

        /// <summary>
        /// Container grid
        /// </summary>
        protected virtual Panel ContainerPanel
        {
            // Derived controls must override this; RegisterWidget reads ContainerPanel.ClientID
            // and throws on null.
            get { return null; }
        }


        /// <summary>
        /// Gets preprared on option for wideget
        /// </summary>
        protected virtual string GetPreparedOptions()
        {
            // Collects every property carrying WidgetOptionAttribute, including non-public and
            // inherited ones, so adding the attribute alone makes a property a widget option.
            return GetPreparedOptions(this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(pr => pr.GetCustomAttributes(typeof(WidgetOptionAttribute), true).Length > 0).Select(p => p.Name).ToList());
        }


        /// <summary>
        /// Gets preprared on option for wideget
        /// </summary>
        protected virtual string GetPreparedOptions(List<string> properties)
        {
            List<string> optionItems = new List<string>();

            // The properties argument narrows the set by name, for example to the changed options
            // after an async postback. Names that have no attributed property are ignored.
            foreach (PropertyInfo pInfo in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(pr => properties.Contains(pr.Name) && pr.GetCustomAttributes(typeof(WidgetOptionAttribute), true).Length > 0))
            {
                WidgetOptionAttribute optionAttribute = (WidgetOptionAttribute)pInfo.GetCustomAttributes(typeof(WidgetOptionAttribute), true).First();
                string optionName = optionAttribute.OptionName;

                // RenderJSMethod turns the value into a JavaScript literal. The result goes into
                // an object literal as "name:value".
                string output = optionAttribute.RenderJSMethod(pInfo.GetValue(this, null));
                optionItems.Add(String.Format("{0}:{1}", optionName, output));
            }

            foreach (KeyValuePair<string, object> option in options)
            {
                // Values added through SetOption are written as they are, so the caller must
                // supply valid JavaScript text. They are also added to change-only updates,
                // because they are not filtered by the properties list.
                optionItems.Add(String.Format("{0}:{1}", option.Key, option.Value));
            }

            // Example: "culture:'en-US',stopLight:15". No trailing comma is added, which keeps the
            // object literal valid.
            return string.Join(",", optionItems.ToArray());
        }


        /// <summary>
        /// Sets additional property options for
        /// </summary>      
        protected void SetOption(string key, object value)
        {
            // Setting the same key again replaces the earlier value.
            options[key] = value;
        }

        /// <summary>
        /// Registers the startup script that creates the widget, or updates its changed options after an asynchronous postback
        /// </summary>
        protected virtual void RegisterWidget()
        {
            // The widget is created one second after document ready and only once, guarded by the
            // firstTime flag. Every variable is prefixed with ClientID so several widgets can
            // exist on one page.
            string script = @" 

            var " + ClientID + @"options = {" + GetPreparedOptions() + @"};
            var " + InstanceWidgetId + @";

            var " + ClientID + @"firstTime =true;
            $(document).ready(function(){ setTimeout(" + ClientID + @"Init, 1000); });
            function " + ClientID + @"Init()
            {
               if(" + ClientID + @"firstTime)
                {
                      $ft.widget.bridge( ""Bridge" + ClientID + @""", " + WidgetFullName + @" );
                      " + InstanceWidgetId + @" =   $ft( ""#" + ContainerPanel.ClientID + @""" ).Bridge" + ClientID + @"(" + ClientID + @"options);
                " + ClientID + @"firstTime = false;
                }
            } ";


            // With a ScriptManager, startup scripts must be registered through it so they also run
            // in partial-page updates.
            if (System.Web.UI.ScriptManager.GetCurrent(Page) != null)
            {
                // On a first load or a full postback, the whole create script is emitted.
                if (!Page.IsPostBack || !System.Web.UI.ScriptManager.GetCurrent(Page).IsInAsyncPostBack)
                {
                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(Control),
                                                     ClientID.ToString(), script, true);
                }
                else
                {

                    // During an async postback the widget already exists, so only the changed
                    // options are applied once the request ends. The same key is reused, so at
                    // most one of the two scripts is registered.
                    string script4 = @"
                 var " + ClientID + @"prm = Sys.WebForms.PageRequestManager.getInstance();    
                " + ClientID + @"prm.add_endRequest(" + ClientID + @"EndRequest);


            function " + ClientID + @"EndRequest(sender, args) {
                " + EndRequestFunction() + @"
            }

           ";

                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(Control),
                                                     ClientID.ToString(), script4, true);

                }
            }
            else
            {
                // Pages without a ScriptManager cannot do partial postbacks, so the create script
                // is always used.
                Page.ClientScript.RegisterStartupScript(typeof(Control),
                                                    ClientID.ToString(), script, true);
            }



        }

        /// <summary>
        /// Gets the script that applies the changed options to the widget when an asynchronous request ends
        /// </summary>
        protected virtual string EndRequestFunction()
        {
            return "if(" + InstanceWidgetId + "){" + InstanceWidgetId + ".Bridge" + ClientID + "(\"option\", {" + GetPreparedOptions(propertiesChanged) + "}); }";
        }


        /// <summary>
        /// Do logic necessary to render the instance grid control
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {

            // The style sheet and the base work run before RegisterWidget; the option values are
            // read at that point, so properties changed later are not rendered.
            RegisterStyleSheet();

            base.OnPreRender(e);

            RegisterWidget();


            // Include order matters: jQuery, migrate and UI come before Kendo, and Kendo comes
            // before the Flowtime scripts. Each key is registered only once per page, even when
            // several widgets are present.
            Page.ClientScript.RegisterClientScriptInclude("jquery191minjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "js/jquery/jquery-1.9.1.min.js"));
            Page.ClientScript.RegisterClientScriptInclude("jquerymigrate110minjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "js/jquery/jquery-migrate-1.1.0.min.js"));
            Page.ClientScript.RegisterClientScriptInclude("jqueryuijs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "js/jquery/jquery-ui.js"));
            Page.ClientScript.RegisterClientScriptInclude("kendocustomjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/kendo/kendo.custom.min.js"));

            string ck = this.Culture;

            // The culture name is inserted into a script path, so a matching kendo.culture file
            // must exist for every culture that is used. The value is encoded as a JavaScript
            // string where it is passed to kendo.culture.
            if (!string.IsNullOrEmpty(ck))
            {
                Page.ClientScript.RegisterClientScriptInclude("kendoculture" + ck, UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/kendo/cultures/kendo.culture." + ck + ".min.js"));
                Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "kendocultureassign" + ck, ";(function() { kendo.culture(" + JsUtil.EncloseJsValueString(ck) + ") })();", true);
            }



            Page.ClientScript.RegisterClientScriptInclude("flowtimeIncludeJS", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/flowtimeInclude.min.js"));
            Page.ClientScript.RegisterClientScriptInclude("requestExecutorJS", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/RequestExecutor.min.js"));
            Page.ClientScript.RegisterClientScriptInclude("generaljs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/general.min.js"));
            Page.ClientScript.RegisterClientScriptInclude("commandsjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/commands.min.js"));
            Page.ClientScript.RegisterClientScriptInclude("externaljs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/external.js"));
            Page.ClientScript.RegisterClientScriptInclude("widgetjs", UrlUtility.GetFingerprint(PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/widget.min.js"));

        }

        #endregion

        #region Private Memebers

        /// <summary>
        /// Scope for additional widget properties that will be aded to variety of set options from the child class
        /// </summary>
        private Dictionary<string, object> options;

        /// <summary>
        /// List of properties that changed
        /// </summary>
        private List<string> propertiesChanged;


        #endregion


        #region Obsolete

        /// <summary>
        /// Can be used to set values for additional options of widget using set Option handler or with ViewState.Get<Type>(Key) method
        /// </summary>
        [Obsolete("Using WidgetOptionAttribute")]
        protected virtual void SetOptions()
        {

        }

        /// <summary>
        /// Sets a value onto the options dictionary
        /// </summary>
        /// <param name="key">The key to set</param>
        /// <param name="value">The value to set</param>
        /// <param name="encloseJS">A value indicating whether to enclose the variable in the JS</param>
        [Obsolete("Using SetOption(Key,Value)")]
        protected void SetOption(string key, object value, Boolean encloseJS)
        {

        }

        /// <summary>
        /// Container for all grid elements
        /// </summary>
        [Obsolete("Use ContainerPanel")]
        protected virtual Panel ContainerGrid
        {
            get { return null; }
        }

        /// <summary>
        /// Full name of the client-side grid widget
        /// </summary>
        [Obsolete("Use WidgetFullName")]
        protected virtual string WidgetGridFullName
        {
            get { return String.Empty; }
        }


        #endregion


    }
}

/*
 * Abstract base for data-stream dashboards. Its options are kept in view state and passed to the
 * client widget "$.sq.dashboard": the data-stream endpoint and name, layout, transport, grid mode,
 * theme, whether to create on load, and a parameter dictionary. Most string setters compare
 * case-insensitively and notify only on a real change. Grid mode and parameters are turned into
 * script values by the two static converters named in their WidgetOption attributes. At pre-render
 * it registers the dashboard script and the FusionCharts library and theme, and its stylesheet
 * path depends on ThemeName.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Web.Controls;
using SelleZo.Sequence.Web.Utility;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public abstract class DashboardControl : WidgetControl, IDashboardControl
    {

        #region PROPERTIES

        [WidgetOption("dataStreamUrl")]
        public string DataStreamUrl
        {
            // A null or empty stored value falls back to the app-relative
            // "~/sequenceservices/dataStreams", resolved for the client.
            get
            {
                string dataStreamUrl = ViewState.Get<string>("DataStreamUrl");
                if (string.IsNullOrEmpty(dataStreamUrl))
                {
                    dataStreamUrl = ResolveClientUrl("~/sequenceservices/dataStreams");
                }

                return dataStreamUrl;
            }
            set
            {
                // The comparison goes through the getter, so assigning the default endpoint while
                // nothing is stored counts as no change. A change in letter case alone is also not
                // stored.
                if (!string.Equals(this.DataStreamUrl, value, StringComparison.OrdinalIgnoreCase))
                {
                    ViewState.Set<string>("DataStreamUrl", value);
                    this.NotifyPropertyChanged("DataStreamUrl");
                }
            }
        }

        [WidgetOption("dataStreamName")]
        public virtual string DataStreamName
        {
            get { return ViewState.Get<string>("DataStreamName"); }
            set
            {
                if (!string.Equals(this.DataStreamName, value, StringComparison.OrdinalIgnoreCase))
                {
                    ViewState.Set<string>("DataStreamName", value);
                    this.NotifyPropertyChanged("DataStreamName");
                }
            }
        }

        [WidgetOption("layout")]
        public string Layout
        {
            get { return ViewState.Get<string>("Layout"); }
            set
            {
                if (!string.Equals(Layout, value, StringComparison.OrdinalIgnoreCase))
                {
                    ViewState.Set<string>("Layout", value);
                    this.NotifyPropertyChanged("Layout");
                }
            }
        }

        [WidgetOption("transport")]
        public string Transport
        {
            get { return ViewState.Get<string>("Transport"); }
            set
            {
                if (!string.Equals(Transport, value, StringComparison.OrdinalIgnoreCase))
                {
                    ViewState.Set<string>("Transport", value);
                    this.NotifyPropertyChanged("Transport");
                }
            }
        }

        /// <summary>
        /// The mode is converted to script through GetGridMode in this class instead of being
        /// passed raw.
        /// </summary>
        [WidgetOption("grid", "GetGridMode", typeof(DashboardControl))]
        public DashboardControlGridMode Mode
        {
            get { return this.ViewState.Get<DashboardControlGridMode>("Mode"); }
            set
            {
                if (this.Mode != value)
                {
                    this.ViewState.Set<DashboardControlGridMode>("Mode", value);
                    this.NotifyPropertyChanged("Mode");
                }
            }
        }

        [WidgetOption("themeName")]
        public string ThemeName
        {
            get { return this.ViewState.Get<string>("ThemeName", "Default"); }
            set
            {
                if (!string.Equals(ThemeName, value, StringComparison.OrdinalIgnoreCase))
                {
                    ViewState.Set<string>("ThemeName", value);
                    this.NotifyPropertyChanged("ThemeName");
                }
            }
        }

        [WidgetOption("createOnLoad")]
        public bool CreateOnLoad
        {
            // Defaults to true. Unlike the other options, the setter stores and notifies on every
            // assignment.
            get { return this.ViewState.Get<bool>("CreateOnLoad", true); }
            set
            {
                this.ViewState.Set<bool>("CreateOnLoad", value);
                this.NotifyPropertyChanged("CreateOnLoad");
            }
        }

        [WidgetOption("parameters", "Serialize", typeof(DashboardControlParametersSerializer))]
        public IDictionary<string, object> Parameters
        {
            // On first read an empty dictionary is created and stored, so callers can add entries
            // to the returned dictionary directly.
            get
            {
                if (this.ViewState["Parameters"] == null)
                {
                    IDictionary<string, object> parameters = new Dictionary<string, object>();
                    this.ViewState.Set<IDictionary<string, object>>("Parameters", parameters);                    
                }

                return this.ViewState.Get<IDictionary<string, object>>("Parameters");
            }
            set
            {
                // Notification depends on DictionaryEqual with the current contents, but the new
                // dictionary is stored either way.
                if (!this.Parameters.DictionaryEqual(value))
                {
                    this.NotifyPropertyChanged("Parameters");
                }

                this.ViewState.Set<IDictionary<string, object>>("Parameters", value);
            }
        }

        protected override string WidgetFullName
        {
            get { return "$.sq.dashboard";  }
        }

        #endregion

        #region EVENTS

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The dashboard script and both FusionCharts files are registered under fixed keys,
            // each once per page.
            this.Page.ClientScript.RegisterClientScriptInclude("dashboardjsmin", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/DataStreams/js/dashboard.min.js"));
            this.Page.ClientScript.RegisterClientScriptInclude("fusionchartsjs", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/Fusioncharts/Js/fusioncharts.js"));
            this.Page.ClientScript.RegisterClientScriptInclude("fusionchartsthemejs", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/Fusioncharts/Js/themes/fusioncharts.theme.fint.js"));
        }
        protected override void RegisterStyleSheet()
        {
            base.RegisterStyleSheet();
            // The sheet path depends on ThemeName. With the default theme it resolves to
            // Components/DataStreams/Themes/Default/Dahboard.css under the shared resources.
            this.AddStyleSheet(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/DataStreams/Themes/" + ThemeName + "/Dahboard.css");
        }

        private static string GetGridMode(object mode)
        {
            // A null mode is read as "Auto". The name is parsed as DashboardControlGridMode, and
            // Enum.Parse throws for an unknown name; the result is lower-cased and quoted for
            // script, so Auto becomes the JS string "auto".
            return JsUtil.EncloseJsValueString(((DashboardControlGridMode)Enum.Parse(typeof(DashboardControlGridMode), mode == null ? "Auto" : mode.ToString())).ToString().ToLower());
        }
        #endregion
    }



    internal sealed class DashboardControlParametersSerializer
    {
        /// <summary>
        /// Writes the dictionary as a JSON array of Key/Value objects rather than as an object. For
        /// example, a dictionary holding a → 1 becomes [{"Key":"a","Value":1}].
        /// </summary>
        public static string Serialize(object obj)
        {
            IDictionary<string, object> dic = obj as IDictionary<string, object>;
            var pairs = dic.Keys.Select(key => new {Key = key, Value = dic[key]});
            return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(pairs);
        }
    }
}

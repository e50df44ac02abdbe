using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Globalization;
using System.Configuration;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// DatePickerControl: used TextBox and Button (with Javascript function call)
    /// </summary>
    public class DatePickerControl : System.Web.UI.Control,
        INamingContainer
    {
        private TextBox txtDate;
        private string imageUrl;

        /// <summary>
        ///		Gets or sets the CSS class applied to the HTML element
        /// </summary>
        /// <value></value>
        public string CssClass
        {
            get
            {
                return this.DateTextBox.CssClass;
            }
            set
            {
                this.DateTextBox.CssClass = value;
            }
        }

        /// <summary>
        ///		Gets or sets the TextBox control of the Control
        /// </summary>
        /// <value></value>
        public TextBox DateTextBox
        {
            get
            {
                // Created on first access and added to Controls, so CssClass, Width and Text can
                // be set before CreateChildControls. A TextBox assigned through the setter is not
                // added to Controls.
                if (txtDate == null)
                {
                    txtDate = new TextBox();
                    this.Controls.Add(txtDate);
                }
                return txtDate;
            }
            set { txtDate = value; }
        }

        /// <summary>
        ///		Gets or sets the id of the TextBox control
        /// </summary>
        /// <value></value>
        public string TextBoxID
        {
            get { return this.DateTextBox.ID; }
            set { this.DateTextBox.ID = value; }
        }

        /// <summary>
        ///		Gets or sets the text of the TextBox control
        /// </summary>
        /// <value></value>
        public string Text
        {
            get { return this.DateTextBox.Text; }
            set { this.DateTextBox.Text = value; }
        }

        /// <summary>
        ///		Gets or sets the width of the TextBox control
        /// </summary>
        /// <value></value>
        public Unit Width
        {
            get { return this.DateTextBox.Width; }
            // The unit type is dropped and the value is taken as pixels, less 23. For example, 195
            // gives a 172px text box, and the getter then returns 172px.
            set { this.DateTextBox.Width = Unit.Pixel((int)value.Value - 23); }
        }

        /// <summary>
        ///		Gets or sets the image of the calendar button
        /// </summary>
        /// <value></value>
        public string ImageUrl
        {
            get
            {
                // A null or empty value falls back to the shared calendar image.
                if (imageUrl == null || imageUrl == string.Empty)
                    imageUrl = PathUtil.SharedResourcesVirtualPath + "images/Runtime/calendar.gif";
                return imageUrl;
            }
            set { imageUrl = value; }
        }
        /// <summary>
        ///		Gets or sets the status of the date picker
        /// </summary>
        /// <value>true, if date picker is enabled</value>
        public bool Enabled
        {
            get;
            set;
        }

        public DatePickerControl()
        {
            // Enabled defaults to true, and a value assigned from markup or code takes effect.
            this.Enabled = true;
        }

        /// <summary>
        ///		Verify the setting of the date picker's id and width.
        /// </summary>
        protected override void CreateChildControls()
        {
            // With no ID, the text box becomes "txtEndDate". With no width, it gets 195, which
            // leaves a 172px text box after the 23px deduction.
            if (this.TextBoxID == string.Empty || this.TextBoxID == null)
                this.TextBoxID = "txtEndDate";
            if (this.Width.Value == 0)
                this.Width = Unit.Pixel(195);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Child controls must exist first so the default ID is applied before ClientID is used
            // in the script.
            EnsureChildControls();
            RegisterJQueryScripts();


            StringBuilder sb = new StringBuilder();
            // if scripts included to support ajax, should be added EndRequestHandler function which inisilize after update
            if (System.Web.UI.ScriptManager.GetCurrent(this.Page) != null)
            {
                sb.AppendFormat("\n\n\nfunction EndRequestHandler_{1}(sender, args) {0}addDatePicker_{1}();{2}\n",
                    "{", this.txtDate.ClientID, "}");
                sb.AppendFormat("Sys.WebForms.PageRequestManager.getInstance().add_endRequest(EndRequestHandler_{0});\n", this.txtDate.ClientID);
            }
            // The function name includes the text box ClientID, so several pickers on one page
            // each get their own function.
            sb.AppendFormat("\nfunction addDatePicker_{0}", this.txtDate.ClientID);
            sb.Append("(){\n\t");
            // noConflict hands $ back to any other library that claimed it. The script uses $d
            // instead.
            sb.Append("var $d = jQuery.noConflict();\n\t");
            sb.AppendFormat("$d('#{0}').datepicker", this.txtDate.ClientID);
            sb.Append("(($d.extend({},\n\t");
            // Options are merged into a new object: first the regional settings for the current
            // culture, then the local options, which override them. The shared regional object is
            // left unchanged.
            sb.AppendFormat("$d.datepicker.regional['{0}'],\n\t{1}\n\t", GlobalizationInfo.Current.Culture.Name, "{");
            sb.AppendFormat("buttonImage: '{0}',\n\t", this.ImageUrl);
            sb.Append("buttonImageOnly: true,\n\t");
            sb.Append("showCurrentAtPos: 0,\n\t");
            sb.Append("showOn: 'button',\n\t");
            sb.Append("duration: 'fast',\n\t");

            sb.Append("onSelect: function() {}\n\t");

            sb.Append("}\n\t)\n\t));\n");
            // The picker is created first and then disabled, so its button still renders but does
            // not respond.
            if (!this.Enabled)
                sb.AppendFormat("\t$d('#{0}').datepicker('disable');\n", this.txtDate.ClientID);
            sb.Append("}\n");
            sb.Append("\nvar $d = jQuery.noConflict();");
            sb.AppendFormat("\n$d(document).ready(function() {0} addDatePicker_{1}(); {2});\n\n", "{", this.txtDate.ClientID, "}");

            // With a ScriptManager present, the script is registered through it so it is also sent
            // with partial postbacks. The key contains the ClientID, so each picker registers its
            // script once.
            if (System.Web.UI.ScriptManager.GetCurrent(this.Page) != null)
                System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Control),
                    "datepicker" + this.txtDate.ClientID + "OnLoad", sb.ToString(), true);
            else
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page),
                    "datepicker" + this.txtDate.ClientID + "OnLoad", sb.ToString(), true);

            base.OnPreRender(e);
        }

        protected virtual void RegisterJQueryScripts()
        {
            // Order matters: jQuery must load before jQuery UI, and jQuery UI before the
            // translations.
            this.RegisterJavaScriptInclude("sequence.jquery", "jquery", VirtualPathUtility.ToAbsolute("~/Shared Resources") + "/js/jQuery/jquery.min.js");
            this.RegisterJavaScriptInclude("sequence.jquery-ui", "jquery-ui", VirtualPathUtility.ToAbsolute("~/Shared Resources") + "/js/jQuery/jquery-ui.min.js");
            this.RegisterJavaScriptInclude("sequence.jquery-ui-trans", "jquery-ui-trans", VirtualPathUtility.ToAbsolute("~/Shared Resources") + "/js/jQuery/jquery-ui-trans.js");
        }

        /// <summary>
        /// A non-empty appSettings entry replaces the default URL. The key is registered against
        /// the Page type, so the include is emitted once per page no matter how many pickers there
        /// are.
        /// </summary>
        private void RegisterJavaScriptInclude(string appSettingsKey, string key, string url)
        {
            string customUrl = ConfigurationManager.AppSettings[appSettingsKey];
            if (!string.IsNullOrEmpty(customUrl))
                url = customUrl;

            this.Page.ClientScript.RegisterClientScriptInclude(typeof(System.Web.UI.Page), key, url);
        }
    }
}

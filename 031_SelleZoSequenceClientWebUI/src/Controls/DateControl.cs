using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;


namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    /// <summary>
    /// Wraps a text box with a pop-up calendar button attached on the client. Each instance
    /// generates script named after the text box ClientID, so several controls can share one page.
    /// </summary>
    public class DateControl : Control, INamingContainer
    {
        private TextBox txtDate = null;
        private string imageUrl;

        /// <summary>
        /// Provides access to the TextBoxes CSS property
        /// </summary>
        public string CssClass
        {
            get { return DateTextBox.CssClass; }
            set { DateTextBox.CssClass = value; }
        }

        public TextBox DateTextBox
        {
            get
            {
                // The text box is created on first access and added to Controls right away, so any
                // property read or write will create it.
                if (txtDate == null)
                {
                    this.txtDate = new TextBox();
                    this.Controls.Add(this.txtDate);
                }

                return this.txtDate;
            }
            set { txtDate = value; }
        }

        /// <summary>
        /// Provides access to the TextBoxes ID property
        /// </summary>
        public string TextBoxID
        {
            get { return DateTextBox.ID; }
            set { DateTextBox.ID = value; }
        }

        /// <summary>
        /// Provides access to the TextBoxes Text property
        /// </summary>
        public string Text
        {
            get { return DateTextBox.Text; }
            set { DateTextBox.Text = value; }
        }

        //the Width property controls the appearance of the calendar
        //button and the textbox when they are in the same page cell,
        //in such a case the textbox and button should share the width
        //and be on the same line
        public Unit Width
        {
            // get the width property of the TextBox
            get { return DateTextBox.Width; }
            // Takes 23 pixels off for the calendar button, so 195 gives a 172 pixel text box. Only
            // the numeric part of the value is used and the result is always in pixels. Reading
            // Width returns the reduced text box width.
            set
            {
                // adjust the width for the calendar button to show
                // in the same line with the textbox when they are
                // in the same table cell without % width adjustment
                this.DateTextBox.Width = Unit.Pixel((int)value.Value - 23);
            }
        }

        /// <summary>
        /// Provides access to the image showing on the button
        /// </summary>
        public string ImageUrl
        {
            get
            {
                if (imageUrl == null || imageUrl == string.Empty)
                {
                    imageUrl = SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "images/Runtime/calendar.gif";

                }
                return imageUrl;
            }
            set { imageUrl = value; }
        }

        public bool Enabled { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // This runs at Init and overwrites any value set before it, so Enabled must be set
            // after Init to take effect.
            this.Enabled = true;
        }

        protected override void CreateChildControls()
        {
            // Falls back to a fixed ID when none is given. Two such controls in one naming scope
            // would then both use this ID.
            if (this.TextBoxID == string.Empty || this.TextBoxID == null)
            {
                this.TextBoxID = "txtEndDate";
            }

            //default the control width to 195px
            if (Width.Value == 0)
            {
                this.Width = Unit.Pixel(195);
            }
        }

        /// <summary>
        /// EnsureChildControls must run first so that txtDate exists and has its ID and width
        /// before its ClientID goes into the script.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            this.EnsureChildControls();

            StringBuilder script = new StringBuilder();

            //Check if we are running in Ajax enabled mode
            if (ScriptManager.GetCurrent(this.Page) != null)
            {
                // A partial postback replaces the text box in the DOM, so the picker is attached
                // again after every async request ends.
                script.AppendFormat("\n\n\nfunction EndRequestHandler_{1}(sender, args) {0}addDatePicker_{1}();{2}\n", "{", txtDate.ClientID, "}");
                script.AppendFormat("Sys.WebForms.PageRequestManager.getInstance().add_endRequest(EndRequestHandler_{0});\n", txtDate.ClientID);
            }


            script.AppendFormat("\nfunction addDatePicker_{0}", this.txtDate.ClientID);
            script.Append("(){\n\t");
            script.AppendFormat("$sq('#{0}').datepicker", this.txtDate.ClientID);
            script.Append("(($sq.extend({},\n\t");
            // Regional calendar settings come first and the options below are applied over them.
            script.AppendFormat("$sq.datepicker.regional['{0}'],\n\t{1}\n\t", SelleZo.Sequence.Globalization.GlobalizationInfo.Current.Culture.Name, "{");
            script.AppendFormat("buttonImage: '{0}',\n\t", this.ImageUrl);
            script.Append("buttonImageOnly: true,\n\t");
            script.Append("showCurrentAtPos: 0,\n\t");
            script.Append("showOn: 'button',\n\t");
            script.Append("duration: 'fast'\n\t");
            script.Append("}\n\t)\n\t));\n");
            if (!this.Enabled)
            {
                script.AppendFormat("\t$sq('#{0}').datepicker('disable');\n", this.txtDate.ClientID);
            }
            script.Append("}\n");
            script.AppendFormat("\n$sq(document).ready(function() {0} addDatePicker_{1}(); {2});\n\n", "{", txtDate.ClientID, "}");

            //Check if we are running in Ajax enabled mode
            if (ScriptManager.GetCurrent(this.Page) != null)
            {
                // The key includes ClientID, so each control registers its script once per
                // request.
                ScriptManager.RegisterStartupScript(this, typeof(Control), "datepicker" + this.txtDate.ClientID + "OnLoad", script.ToString(), true);
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(Page), "datepicker" + txtDate.ClientID + "OnLoad", @"<script type=""text/javascript"">" + script.ToString() + "</script>", false);
            }

            base.OnPreRender(e);
        }
    }
}

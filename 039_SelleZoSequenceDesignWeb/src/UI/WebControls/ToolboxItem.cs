/*
 * Renders one toolbox entry as an anchor holding an image div and a text div. The display name and
 * image URL are not stored on the anchor but read and written through to the child Literal and
 * Image, so each accessor first ensures the children exist. When the item is enabled, a click
 * calls the client InvokeToolboxItem function with the tool id and returns false. HighlightedText
 * returns the display name with each case-insensitive match of the search text wrapped in bold
 * tags.
 */
namespace SelleZo.Sequence.Design.Web.UI.WebControls {
    using System;
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Web.Utility;

    public class ToolboxItem : WebControl {

        /// <summary>
        /// Search text from the second constructor; it stays null with the parameterless one.
        /// </summary>
        private string highlightedText;

        public ToolboxItem()
            : base("a") {
        }

        public ToolboxItem(string highlightedText)
            : this() {
            this.highlightedText = highlightedText;
        }

        public string ToolId {
            get {
                object toolId = this.ViewState["ToolId"];

                return toolId == null ? null : (string)toolId;
            }
            set {
                this.ViewState["ToolId"] = value;
            }
        }

        private Image image;
        private Literal text;

        public string DisplayName {
            get {
                this.EnsureChildControls();

                return text.Text;
            }
            set {
                this.EnsureChildControls();

                // Null becomes an empty string, and surrounding whitespace is trimmed.
                text.Text = value == null ? string.Empty : value.Trim();
            }
        }

        public string HighlightedText {
            get {
                // E.g. DisplayName "Delay Step" with search text "de" gives "<b>De</b>lay Step";
                // escaping makes any regex characters in the search text match literally.
                return System.Text.RegularExpressions.Regex.Replace(
                    this.DisplayName,
                    System.Text.RegularExpressions.Regex.Escape(this.highlightedText),
                    new MatchEvaluator(
                    delegate(Match match) {
                        return "<b>" + match.Value + "</b>";
                    }),
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
        }

        public string ImageUrl {
            get {
                this.EnsureChildControls();

                return image.ImageUrl;
            }
            set {
                this.EnsureChildControls();

                image.ImageUrl = value;
            }
        }

        /// <summary>
        /// Any access to Controls builds the children first, so outside code never sees them
        /// missing.
        /// </summary>
        [Browsable(false)]
        public override System.Web.UI.ControlCollection Controls {
            get {
                this.EnsureChildControls();

                return base.Controls;
            }
        }

        protected override void CreateChildControls() {
            this.Controls.Clear();

            image = new Image();
            // PassThrough writes the text unencoded, which lets the bold tags from HighlightedText
            // render; ToolboxContainer encodes the name before setting it.
            text = new Literal() { Mode = LiteralMode.PassThrough };
            HtmlGenericControl imageContainer = new HtmlGenericControl("div");
            HtmlGenericControl textContainer = new HtmlGenericControl("div");

            imageContainer.Controls.Add(image);
            textContainer.Controls.Add(text);

            imageContainer.Attributes["class"] = "toolboxItemImage";
            textContainer.Attributes["class"] = "toolboxItemText";

            this.Controls.Add(imageContainer);
            this.Controls.Add(textContainer);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer) {
            base.AddAttributesToRender(writer);

            writer.AddAttribute(HtmlTextWriterAttribute.Title, this.ToolTip);
            writer.AddAttribute("onmouseover", "window.status=\"\"", true);
            // The href carries only the display name after a javascript: scheme; when enabled, the
            // onclick's return false stops the link from being followed.
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript://" + this.DisplayName);

            if (this.Enabled) {
                // Disabled items get no click handler; ToolId goes through
                // JsUtil.EncloseJsValueString to form the script's string argument.
                writer.AddAttribute("onclick", "InvokeToolboxItem(" + JsUtil.EncloseJsValueString(this.ToolId) + ");return false");
            }
        }

        protected override void Render(HtmlTextWriter writer) {

            // An image without a URL is hidden; otherwise it is rendered with an empty alt
            // attribute.
            if (string.IsNullOrEmpty(this.ImageUrl)) {
                this.image.Visible = false;
            }
            else {
                this.image.GenerateEmptyAlternateText = true;
            }

            if (string.IsNullOrEmpty(this.CssClass)) {
                this.CssClass = "toolboxItem";
            }

            base.Render(writer);
        }
    }
}

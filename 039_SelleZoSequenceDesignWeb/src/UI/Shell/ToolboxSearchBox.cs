/*
 * Single-line toolbox search box that posts back automatically and calls the client function
 * OnToolboxSearchBoxValueChanged when a key or mouse button is released. The placeholder text and
 * filter phrase are kept in view state, and the control is registered on the client before
 * rendering.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Shell
{
    public sealed class ToolboxSearchBox : TextBox, INamingContainer
    {
        public ToolboxSearchBox()
            : base()
        {
        }

        public string SearchPlaceholder
        {
            get { return ViewState.Get<string>("SearchPlaceholder"); }
            set { ViewState.Set<string>("SearchPlaceholder", value); }
        }

        public string FilterPhrase
        {
            get { return ViewState.Get<string>("FilterPhrase"); }
            set { ViewState.Set<string>("FilterPhrase", value); }
        }

        protected override void OnLoad(EventArgs e)
        {
            // These settings are applied on every load, replacing any values given for them in
            // markup.
            AutoPostBack = true;

            this.CssClass = "toolboxSearchBox";
            TextMode = TextBoxMode.SingleLine;
            MaxLength = 100;
            Attributes["placeholder"] = SearchPlaceholder;
            Attributes["onkeyup"] = "OnToolboxSearchBoxValueChanged(this);";
            Attributes["onmouseup"] = "OnToolboxSearchBoxValueChanged(this);";
            Attributes["type"] = "search";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs after the base pre-render so the registration happens once the control is ready
            // to render.
            UIExtensions.RegisterControlOnClient(this, this);
        }
    }
}

/*
 * Postback button for the schema toolbar that keeps its image and action in view state and
 * prepares its look and command data just before rendering. The image becomes a CSS background,
 * and the class list is normalized around a default class and a disabled marker. The action is
 * copied into CommandName when that is empty, and into CommandArgument, which the toolbar parses
 * on click.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;
using System.Security.Permissions;


namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    internal class XmlSchemaTreeToolbarButton : Button
    {
        #region Properties
        protected virtual string DefaultCssClass
        {
            get { return "xstbButton"; }
        }
        
        public string ImageUrl
        {
            get { return UIExtensions.Get<string>(ViewState, "ImageUrl"); }
            set { UIExtensions.Set<string>(ViewState, "ImageUrl", value); }
        }

        public XmlSchemaObjectTreeNodeAction Action
        {
            // An unset button reports Unknown, which the toolbar treats as "not an action button".
            get { return UIExtensions.Get<XmlSchemaObjectTreeNodeAction>(ViewState, "Action", XmlSchemaObjectTreeNodeAction.Unknown); }
            set { UIExtensions.Set<XmlSchemaObjectTreeNodeAction>(ViewState, "Action", value); }
        }
        
        public override string ToolTip
        {
            get 
            { 
                if (!Enabled)
                    return string.Empty;
                return base.ToolTip; 
            }
            set { base.ToolTip = value; }
        }
        #endregion Properties

        #region Rendering
        protected override void OnPreRender(EventArgs e)
        {
            string imageUrl = ImageUrl;
            if (!string.IsNullOrEmpty(imageUrl))
                Style[HtmlTextWriterStyle.BackgroundImage] = "url(" + this.ResolveClientUrl(imageUrl) + ")";

            string cssClass = CssClass;
            if (string.IsNullOrEmpty(cssClass))
                CssClass = DefaultCssClass;
            else
            {
                // For example, CssClass "x" becomes "xstbButton x". The check avoids stacking the
                // default class again on later passes.
                if (!cssClass.Contains(DefaultCssClass + " "))
                    CssClass = DefaultCssClass + " " + cssClass;
            }

            cssClass = CssClass;

            // The disabled marker is added or stripped each time so the class follows Enabled,
            // which SetSupportedActions may change between requests.
            if (!Enabled)
            {
                if (!cssClass.Contains(" xstbButtonDisabled"))
                    cssClass += " xstbButtonDisabled";
            }
            else
                cssClass = cssClass.Replace(" xstbButtonDisabled", string.Empty);

            CssClass = cssClass;

            if (string.IsNullOrEmpty(CommandName))
                CommandName = Action.ToString();

            CommandArgument = ((uint)Action).ToString(CultureInfo.InvariantCulture);

            base.OnPreRender(e);
        }
        #endregion Rendering
    }
}

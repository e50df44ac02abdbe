/*
 * Renders a self-closing HTML link tag whose href is taken as relative to the theme path and
 * resolved to a client URL at render time. The control is non-visual: assignments to Visible are
 * ignored, and Render writes only the tag and its attributes.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Flowtime.Controls
{
    [ControlBuilder(typeof(HtmlEmptyTagControlBuilder))]
    [NonVisualControl]
    public class ThemeLinkControl : HtmlControl
    {
        public ThemeLinkControl()
            : base("link")
        { }

        [UrlProperty, DefaultValue("")]
        public virtual string Href
        {
            get
            {
                string href = this.Attributes["href"];
                if (href == null)
                {
                    return String.Empty;
                }

                return href;
            }
            set
            {
                // An empty string is stored as null; the getter reports String.Empty for both.
                if ((value != null) && value.Length == 0)
                {
                    value = null;
                }

                this.Attributes["href"] = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                // Do nothing
            }
        }

        [Browsable(false)]
        public override string TagName
        {
            get
            {
                return base.TagName;
            }
        }

        protected override void RenderAttributes(HtmlTextWriter writer)
        {
            // Rewrites the stored href to the resolved themed URL before the attributes are
            // written; an empty href is left out.
            if (!String.IsNullOrEmpty(this.Href)) this.Attributes["href"] = ResolveClientUrl(PathUtil.ThemePath + this.Href);
            base.RenderAttributes(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteBeginTag(this.TagName);
            this.RenderAttributes(writer);
            writer.Write(" />");
        }
    }
}

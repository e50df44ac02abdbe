using System.ComponentModel;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Extensions.Utility;
using AttributeCollection = System.Web.UI.AttributeCollection;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Renders a single self-closing link element. Every property maps onto an entry in Attributes,
    /// which is stored in view state, so values survive postbacks.
    /// </summary>
    [ParseChildren(true), PersistChildren(false), Themeable(false), NonVisualControl]
    [Designer("SelleZo.Sequence.Web.UI.Design.LinkControlDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class LinkControl : Control, IAttributeAccessor
    {
        private AttributeCollection attributes;

        /// <summary>
        /// Initializes a new instance of the <see cref="LinkControl"/> class.
        /// </summary>
        public LinkControl() { }

        #region Properties

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        [UrlProperty, DefaultValue("")]
        [BasicUIBrowsable(true), RsCategoryEx("CmControlCategoryBehavior")]
        public virtual string Href
        {
            get
            {
                return Attributes["href"] ?? string.Empty;
            }
            set
            {
                // An empty string is stored as null so the attribute is removed rather than
                // rendered empty. The getter turns a missing attribute back into an empty string.
                // The same rule applies to Type, Media, Rel and Rev.
                if (value != null && value.Length == 0)
                    value = null;

                Attributes["href"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [DefaultValue(""), TypeConverter(typeof(ContentTypeTypeConverter))]
        [RsCategoryEx("CmControlCategoryBehavior")]
        public string Type
        {
            get
            {
                return Attributes["type"] ?? string.Empty;
            }
            set
            {
                if (value != null && value.Length == 0)
                    value = null;

                Attributes["type"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the media.
        /// </summary>
        /// <value>
        /// The media.
        /// </value>
        [DefaultValue(""), TypeConverter(typeof(MediaTypeTypeConverter))]
        [RsCategoryEx("CmControlCategoryBehavior")]
        public string Media
        {
            get
            {
                return Attributes["media"] ?? string.Empty;
            }
            set
            {
                if (value != null && value.Length == 0)
                    value = null;

                Attributes["media"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the rel.
        /// </summary>
        /// <value>
        /// The rel.
        /// </value>
        [DefaultValue(""), TypeConverter(typeof(LinkTypeTypeConverter))]
        [RsCategoryEx("CmControlCategoryBehavior")]
        public string Rel
        {
            get
            {
                return Attributes["rel"] ?? string.Empty;
            }
            set
            {
                if (value != null && value.Length == 0)
                    value = null;

                Attributes["rel"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the rev.
        /// </summary>
        /// <value>
        /// The rev.
        /// </value>
        [DefaultValue(""), TypeConverter(typeof(LinkTypeTypeConverter))]
        [RsCategoryEx("CmControlCategoryBehavior")]
        public string Rev
        {
            get
            {
                return Attributes["rev"] ?? string.Empty;
            }
            set
            {
                if (value != null && value.Length == 0)
                    value = null;

                Attributes["rev"] = value;
            }
        }

        /// <summary>
        /// Gets the collection of arbitrary attributes (for rendering only) that do not correspond to properties on the control.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Web.UI.AttributeCollection"/> of name/value pairs that will be rendered as attributes of the HTML link element.
        /// </returns>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AttributeCollection Attributes
        {
            get
            {
                if (attributes == null)
                {
                    // The collection is backed by the control's view state. Attributes set here or
                    // through IAttributeAccessor are persisted with the control, and they are
                    // never rendered as children.
                    attributes = new AttributeCollection(ViewState);
                }

                return attributes;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether themes apply to this control.
        /// </summary>
        /// <returns>true if themes apply to this control; otherwise, false, and the default is false.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool EnableTheming
        {
            get { return base.EnableTheming; }
            // Assignments are ignored, so themes never apply, matching Themeable(false). SkinID
            // below follows the same rule.
            set { }
        }

        /// <summary>
        /// Gets or sets the unique ID of the skin to apply to the control.
        /// </summary>
        /// <returns>A string that contains the skin ID. The default is <see cref="F:System.String.Empty"/>.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string SkinID
        {
            get { return base.SkinID; }
            set { }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a server control is rendered as UI on the page.
        /// </summary>
        /// <returns>true if the control is visible; otherwise, false. The default is true.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool Visible
        {
            get { return base.Visible; }
            // Assignments are ignored, so the link is always rendered.
            set { }
        }
        #endregion

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Web.UI.AttributeCollection"/> object of the control contained in the <see cref="T:System.Web.UI.StateBag"/> object of the control are case insensitive.
        /// </summary>
        /// <returns>true in all cases.</returns>
        protected override bool ViewStateIgnoresCase
        {
            // Makes attribute keys case-insensitive, so "HREF" and "href" address the same entry.
            get { return true; }
        }

        /// <summary>
        /// Creates a new <see cref="T:System.Web.UI.ControlCollection"/> object to hold the child controls (both literal and server) of the server control.
        /// </summary>
        /// <returns>A new <see cref="T:System.Web.UI.EmptyControlCollection"/> object.</returns>
        protected override ControlCollection CreateControlCollection()
        {
            // The control takes no children. Nested markup is rejected rather than rendered.
            return new EmptyControlCollection(this);
        }

        #region Rendering
        /// <summary>
        /// Sends server control content to a provided <see cref="T:System.Web.UI.HtmlTextWriter"/> object, which writes the content to be rendered on the client.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that receives the server control content.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("link");
            RenderAttributes(writer);
            writer.Write("/>");
        }

        private void RenderAttributes(HtmlTextWriter writer)
        {
            // Href is rewritten in the attribute collection before that collection renders, so the
            // resolved URL is what is written. A URL with a query string, such as "~/a.css?v=2",
            // is only resolved. One without a query string is also passed through
            // UrlUtility.GetFingerprint.
            string target = Href;
            if (!string.IsNullOrEmpty(target))
            {
                //Check if script url
                if (target.Contains("?"))
                    Attributes["href"] = ResolveUrl(target);
                else
                    Attributes["href"] = UrlUtility.GetFingerprint(ResolveUrl(target));
            }

            // The id attribute is written only when a server ID is set. It uses ClientID so it
            // matches the id seen by client script.
            if (ID != null)
                writer.WriteAttribute("id", ClientID);

            Attributes.Render(writer);
        }
        #endregion
        #region IAttributeAccessor
        /// <summary>
        /// Reading does not create the collection. Before any attribute is set, the result is null.
        /// </summary>
        System.String IAttributeAccessor.GetAttribute(System.String key)
        {
            if (attributes == null)
            {
                return null;
            }
            return attributes[key];
        }

        void IAttributeAccessor.SetAttribute(System.String key, System.String value)
        {
            Attributes[key] = value;
        }
        #endregion

        /// <summary>
        /// Supplies the standard values offered for Rel and Rev in the designer.
        /// </summary>
        internal sealed class LinkTypeTypeConverter : StandardValuesStringTypeConverter
        {
            public LinkTypeTypeConverter()
                : base(new string[] {
                    "alternate",
                    "appendix",
                    "bookmark",
                    "chapter",
                    "contents",
                    "copyright",
                    "glossary",
                    "help",
                    "index",
                    "next",
                    "prev",
                    "section",
                    "shortcut icon",
                    "start",
                    "stylesheet",
                    "subsection" })
            { }
        }

        /// <summary>
        /// Supplies the standard values offered for Media in the designer.
        /// </summary>
        internal sealed class MediaTypeTypeConverter : StandardValuesStringTypeConverter
        {
            public MediaTypeTypeConverter()
                : base(new string[] {
                    "screen",
                    "print",
                    "tty",
                    "tv",
                    "projection",
                    "handheld",
                    "braille",
                    "aural",
                    "all" })
            { }
        }

        /// <summary>
        /// Supplies the standard values offered for Type in the designer.
        /// </summary>
        internal sealed class ContentTypeTypeConverter : StandardValuesStringTypeConverter
        {
            public ContentTypeTypeConverter()
                : base(new string[] {
                    "text/asp",
                    "text/asa",
                    "text/css",
                    "text/html",
                    "text/javascript",
                    "text/jscript",
                    "text/plain",
                    "text/scriptlet",
                    "text/vbscript",
                    "text/x-component",
                    "text/x-html-insertion",
                    "text/xml" })
            { }
        }
    }
}

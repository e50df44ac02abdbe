using System;
using System.Security.Permissions;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Represents an &lt;a&gt; element.
    /// </summary>
    /// <seealso cref="T:HtmlElement" />
    internal sealed class AnchorHtmlElement : HtmlElement
    {
        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="AnchorHtmlElement"/> class.
        /// </summary>
        public AnchorHtmlElement()
        {
        }

        [UrlProperty]
        public string HRef
        {
            get { return GetAttribute("href"); }
            set { SetAttribute("href", value); }
        }

        public string Target
        {
            get { return GetAttribute("target"); }
            set { SetAttribute("target", value); }
        }

        public string Name
        {
            get { return GetAttribute("name"); }
            set { SetAttribute("name", value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Renders the attribute.
        /// </summary>
        /// <param name="writer">The target.</param>
        /// <param name="name">The attribute name.</param>
        /// <param name="value">The attribute value.</param>
        protected override void RenderAttribute(HtmlTextWriter writer, string name, string value)
        {
            // Every href is replaced when rendering, so links never navigate inside the designer;
            // the stored value is left unchanged.
            if (name.Equals("href", StringComparison.OrdinalIgnoreCase))
            {
                // Disable navigation for the designer.
                base.RenderAttribute(writer, name, "javascript://");
            }
            else
            {
                base.RenderAttribute(writer, name, value);
            }
        }

        #endregion
    }
}

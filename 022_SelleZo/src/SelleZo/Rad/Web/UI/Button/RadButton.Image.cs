/*
 * Adds a background image to RadButton. RadButtonImage writes its ImageUrl straight into the
 * button's own view state, and AddImageAttributesToRender turns a non-empty URL into a resolved
 * CSS background-image style.
 */
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The image a button shows (its background).</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class RadButtonImage
    {
        private readonly StateBag viewState;

        internal RadButtonImage(StateBag viewState)
        {
            // Holds the owner's StateBag rather than its own, so ImageUrl is saved and restored
            // with the button's view state under the key "ImageUrl".
            this.viewState = viewState;
        }

        [DefaultValue("")]
        public string ImageUrl
        {
            get { return (string)viewState["ImageUrl"] ?? string.Empty; }
            set { viewState["ImageUrl"] = value; }
        }
    }

    public partial class RadButton
    {
        private RadButtonImage image;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadButtonImage Image
        {
            // Created on first use around the button's ViewState.
            get { return image ?? (image = new RadButtonImage(ViewState)); }
        }

        /// <summary>Whether the button is drawn as a split button (a main part and a drop-down part).</summary>
        [DefaultValue(false)]
        public bool EnableSplitButton
        {
            // Reads as false when nothing is stored.
            get { return ViewState["EnableSplitButton"] != null && (bool)ViewState["EnableSplitButton"]; }
            set { ViewState["EnableSplitButton"] = value; }
        }

        private void AddImageAttributesToRender(HtmlTextWriter writer)
        {
            if (Image.ImageUrl.Length > 0)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundImage, "url(" + ResolveClientUrl(Image.ImageUrl) + ")");
            }
        }
    }
}

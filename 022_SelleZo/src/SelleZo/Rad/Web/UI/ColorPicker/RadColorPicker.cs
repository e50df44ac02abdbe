/*
 * Lets the user pick a color by rendering a hidden input that carries the choice, a list of 216
 * web-safe swatches when WebPalette is on, and a native color input when any other mode is on. The
 * choice is kept in ViewState as an ARGB int and posted back as "#RRGGBB" under UniqueID.
 * OnPreRender registers the control so that the page calls LoadPostData on the next postback.
 * LoadPostData parses the posted text and reports whether it changed, and only then does the page
 * call RaisePostDataChangedEvent, which raises ColorChanged.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The ways a color picker offers its colors; they combine.</summary>
    [Flags]
    public enum PaletteModes
    {
        /// <summary>
        /// Each mode is a distinct power of two so modes can be OR-ed together; All is 31.
        /// </summary>
        WebPalette = 1,
        RGBSliders = 2,
        HSB = 4,
        HSV = 8,
        HEXInput = 16,
        All = WebPalette | RGBSliders | HSB | HSV | HEXInput
    }

    /// <summary>
    /// Picks a color. The web palette is shown as the 216 web-safe swatches, the other modes as a
    /// color input; the chosen color is posted as "#RRGGBB" under the control's unique id.
    /// Used by the designer's color picker dialog.
    /// </summary>
    [EmbeddedSkin("ColorPicker")]
    public class RadColorPicker : RadWebControl, IPostBackDataHandler
    {
        /// <summary>
        /// Six steps per channel give 6 × 6 × 6 = 216 swatches, written red-major: #000000,
        /// #000033, … #FFFFFF.
        /// </summary>
        private static readonly string[] WebSafeSteps = { "00", "33", "66", "99", "CC", "FF" };
        private static readonly object EventColorChanged = new object();

        /// <summary>Raised after a postback changed <see cref="SelectedColor"/>.</summary>
        public event EventHandler ColorChanged
        {
            add { Events.AddHandler(EventColorChanged, value); }
            remove { Events.RemoveHandler(EventColorChanged, value); }
        }

        /// <summary>The chosen color; Color.Empty when none is.</summary>
        [Browsable(false)]
        public Color SelectedColor
        {
            get
            {
                object argb = ViewState["SelectedColor"];
                // A missing entry means no color was chosen; any stored int comes back as a
                // non-empty Color.
                return argb == null ? Color.Empty : Color.FromArgb((int)argb);
            }
            // Color.Empty is stored as null rather than 0, so "no color" stays distinct from a
            // color whose ARGB value is 0.
            set { ViewState["SelectedColor"] = value.IsEmpty ? null : (object)value.ToArgb(); }
        }

        [DefaultValue(PaletteModes.WebPalette)]
        public virtual PaletteModes PaletteModes
        {
            get { return GetViewStateValue("PaletteModes", PaletteModes.WebPalette); }
            set { ViewState["PaletteModes"] = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
            {
                // Registering the control makes the page call LoadPostData for it on the next
                // postback.
                Page.RegisterRequiresPostBack(this);
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // CssClass has to be set before the base call, because the base writes the class
            // attribute.
            CssClass = SkinnedControlHelper.FormatCssClass("RadColorPicker", CssClass);
            // The flags are written as their int value, for example WebPalette | HEXInput gives
            // "17".
            writer.AddAttribute("data-palettemodes", ((int)PaletteModes).ToString(CultureInfo.InvariantCulture));
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            Color selected = SelectedColor;
            string value = selected.IsEmpty ? string.Empty
                : "#" + selected.R.ToString("X2", CultureInfo.InvariantCulture) + selected.G.ToString("X2", CultureInfo.InvariantCulture) + selected.B.ToString("X2", CultureInfo.InvariantCulture);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            // Only this hidden input is named UniqueID, so it alone carries the posted value.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_value");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, value);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            if ((PaletteModes & PaletteModes.WebPalette) != 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rcpPalette");
                writer.RenderBeginTag(HtmlTextWriterTag.Ul);
                foreach (string r in WebSafeSteps)
                    foreach (string g in WebSafeSteps)
                        foreach (string b in WebSafeSteps)
                        {
                            string color = "#" + r + g + b;
                            writer.AddAttribute("data-color", color);
                            // The comparison ignores case, but only a selected color built from
                            // web-safe steps on every channel matches a swatch.
                            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.Equals(color, value, StringComparison.OrdinalIgnoreCase) ? "rcpSelected" : "rcpColor");
                            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, color);
                            writer.RenderBeginTag(HtmlTextWriterTag.Li);
                            writer.RenderEndTag();
                        }
                writer.RenderEndTag();
            }
            // Any mode other than WebPalette turns on the color input.
            if ((PaletteModes & ~PaletteModes.WebPalette) != 0)
            {
                // This input has no name attribute, so the browser does not post it; only the
                // hidden input's value reaches LoadPostData.
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "color");
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_input");
                // The color input falls back to #000000 when no color is chosen.
                writer.AddAttribute(HtmlTextWriterAttribute.Value, value.Length > 0 ? value : "#000000");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
        }

        /// <summary>
        /// Takes the posted "#RRGGBB" (empty for no color); a value that is no color keeps the
        /// current one. Returns true when the color changed.
        /// </summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            // If the key is absent or the control is disabled, the current color is kept and no
            // change is reported.
            if (posted == null || !IsEnabled)
            {
                return false;
            }
            Color color;
            if (posted.Length == 0)
            {
                color = Color.Empty;
            }
            else
            {
                int rgb;
                // The value must be '#' followed by exactly six hex digits: "#ff8000" parses to
                // 16744448, while "FF8000" or "#FFF" leave the color unchanged.
                if (posted[0] != '#' || posted.Length != 7 || !int.TryParse(posted.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out rgb))
                {
                    return false;
                }
                // Six hex digits leave the alpha byte at 0, so alpha is forced to 255 to make the
                // color opaque.
                color = Color.FromArgb(255, Color.FromArgb(rgb));
            }
            // The IsEmpty test is needed because Color.Empty.ToArgb() is 0, the same value as a
            // color with ARGB 0.
            bool changed = color.ToArgb() != SelectedColor.ToArgb() || color.IsEmpty != SelectedColor.IsEmpty;
            SelectedColor = color;
            return changed;
        }

        /// <summary>
        /// The page calls this only after LoadPostData returned true.
        /// </summary>
        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            EventHandler handler = (EventHandler)Events[EventColorChanged];
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

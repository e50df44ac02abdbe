/*
 * Renders one text entry box as either a textarea or an input element, chosen by TextMode, with
 * all three settings kept in view state and their defaults returned while unset. RenderInput
 * writes the mode-specific attribute first, then the shared attributes from AddInputAttributes,
 * then the text taken from GetEditValue.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Text box: an input for one line or a password, or a text area for several lines.
    /// </summary>
    [EmbeddedSkin("Input")]
    public class RadTextBox : RadInputControl
    {
        [DefaultValue(InputMode.SingleLine)]
        public virtual InputMode TextMode
        {
            get { return GetViewStateValue("TextMode", InputMode.SingleLine); }
            set { ViewState["TextMode"] = value; }
        }

        /// <summary>The most characters the box takes; 0 for no limit.</summary>
        [DefaultValue(0)]
        public virtual int MaxLength
        {
            get { return GetViewStateValue("MaxLength", 0); }
            set { ViewState["MaxLength"] = value; }
        }

        /// <summary>Rows of a multi-line box.</summary>
        [DefaultValue(2)]
        public virtual int Rows
        {
            get { return GetViewStateValue("Rows", 2); }
            set { ViewState["Rows"] = value; }
        }

        protected virtual bool IsMultiLine()
        {
            return TextMode == InputMode.MultiLine;
        }

        protected override void RenderInput(HtmlTextWriter writer)
        {
            if (IsMultiLine())
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Rows, Rows.ToString(System.Globalization.CultureInfo.InvariantCulture));
                AddInputAttributes(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
                // The text goes between the tags, so it is HTML-encoded here, and a textarea never
                // receives the MaxLength attribute.
                writer.Write(HttpUtility.HtmlEncode(GetEditValue()));
                writer.RenderEndTag();
                return;
            }
            // Only Password and Url change the type, so any other single-line mode renders type
            // text.
            writer.AddAttribute(HtmlTextWriterAttribute.Type, TextMode == InputMode.Password ? "password" : (TextMode == InputMode.Url ? "url" : "text"));
            AddInputAttributes(writer);
            // A MaxLength of 0 or below writes no attribute, which leaves the input unlimited; a
            // value of 20 renders maxlength="20".
            if (MaxLength > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Maxlength, MaxLength.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // A password is never written back into the page.
            writer.AddAttribute(HtmlTextWriterAttribute.Value, TextMode == InputMode.Password ? string.Empty : GetEditValue());
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }
}

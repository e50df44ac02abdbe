/*
 * Runs a font picker dialog. The font to edit arrives as the object on the modal dialog options
 * parsed from the request query, and is kept in view state. On OK, the font is updated from the
 * form, binary-serialized, Base64 encoded and returned to the opener as window.returnValue, and
 * then the dialog closes. Every pre-render rebinds the family list to the installed font families.
 * When a font is present, it selects the font's family, size and style, sets the check boxes, and
 * styles the sample block to match. Each control accessor searches the template page by id on
 * every call instead of caching the control.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Common.Pages
{
    public partial class FontInfo : SecuredSequencePageBase
    {
        #region Properties

        protected ListBox FontFamilyListBox
        {
            get
            {
                return FontInfoPage.FindControl<ListBox>("fontFamilyListBox");
            }
        }

        protected ListBox FontSizeListBox
        {
            get
            {
                return FontInfoPage.FindControl<ListBox>("fontSizeListBox");
            }
        }

        protected ListBox FontStyleListBox
        {
            get
            {
                return FontInfoPage.FindControl<ListBox>("fontStyleListBox");
            }
        }

        protected TextBox FontFamilyTextBox
        {
            get
            {
                return FontInfoPage.FindControl<TextBox>("fontFamilyTextBox");
            }
        }

        protected TextBox FontStyleTextBox
        {
            get
            {
                return FontInfoPage.FindControl<TextBox>("fontStyleTextBox");
            }
        }

        protected TextBox FontSizeTextBox
        {
            get
            {
                return FontInfoPage.FindControl<TextBox>("fontSizeTextBox");
            }
        }

        protected CheckBox UnderlineChk
        {
            get
            {
                return FontInfoPage.FindControl<CheckBox>("underlineChk");
            }
        }

        protected CheckBox StrikeoutChk
        {
            get
            {
                return FontInfoPage.FindControl<CheckBox>("strikeoutChk");
            }
        }

        protected CheckBox OverlineChk
        {
            get
            {
                return FontInfoPage.FindControl<CheckBox>("overlineChk");
            }
        }

        protected HtmlGenericControl SampleDiv
        {
            get
            {
                return FontInfoPage.FindControl<HtmlGenericControl>("sampleDiv");
            }
        }

        /// <summary>
        /// The first access loads the font into view state, so later postbacks read it from there
        /// instead of the query.
        /// </summary>
        private FontInfoWrapper Info
        {
            get
            {
                this.EnsureFontInfoWrapper();
                return ViewState["FontInfoWrapper"] as FontInfoWrapper;
            }
        }
        #endregion

        #region Base Overrides

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Wired during init, so the handler is attached before postback events are raised.
            WizardForm.OkButtonClick += OnOkButtonClick;

        }

        protected virtual void OnOkButtonClick(object sender, EventArgs e)
        {
            // If there is no font, value stays empty and the dialog still closes, returning an
            // empty string.
            string value = string.Empty;
            FontInfoWrapper info = Info;
            if (info != null)
            {
                // Style is read from one list value by substring, so a value such as BoldItalic
                // sets both flags.
                info.Bold = FontStyleListBox.SelectedValue.Contains("Bold");
                info.Italic = FontStyleListBox.SelectedValue.Contains("Italic");
                info.Name = FontFamilyListBox.SelectedValue;
                info.Overline = OverlineChk.Checked;
                // FontUnit.Parse turns the selected size text, such as 12pt, into a font unit.
                info.Size = FontUnit.Parse(FontSizeListBox.SelectedValue);
                info.Strikeout = StrikeoutChk.Checked;
                info.Underline = UnderlineChk.Checked;

                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(ms, Info);
                    ms.Flush();
                    ms.Position = 0;
                    // Base64 text contains no quotes or backslashes, so it can sit inside the
                    // double-quoted script string below.
                    value = Convert.ToBase64String(ms.ToArray());
                }

            }
            ClientScript.RegisterClientScriptBlock(typeof(Page), "close", string.Format("window.returnValue = \"{0}\"; top.closeDialog(window);", value), true);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Bound on every pre-render, after the base pre-render, so the list has items before a
            // selection is restored from the font.
            FontFamilyListBox.DataSource = FontFamily.Families;
            FontFamilyListBox.DataValueField = "Name";
            FontFamilyListBox.DataTextField = "Name";
            FontFamilyListBox.DataBind();

            FontInfoWrapper info = Info;
            if (info != null)
            {
                // The text box and sample style are updated only when setting the selection
                // succeeds.
                if (FontFamilyListBox.TrySetSelectedValue(info.Name))
                {
                    FontFamilyTextBox.Text = FontFamilyListBox.SelectedItem.Text;
                    SampleDiv.Style.Add("font-family", FontFamilyListBox.SelectedItem.Value);

                }
                if (FontSizeListBox.TrySetSelectedValue(info.Size.ToString()))
                {
                    FontSizeTextBox.Text = FontSizeListBox.SelectedItem.Text;
                    SampleDiv.Style.Add("font-size", FontSizeListBox.SelectedItem.Value);

                }
                // Builds the style list value. Bold plus Italic gives BoldItalic, and neither
                // gives Regular. Assigning a value the list lacks makes SelectedValue throw.
                string style = string.Empty;
                if (info.Bold)
                    style += "Bold";
                if (info.Italic)
                    style += "Italic";
                if (style == string.Empty)
                    style = "Regular";
                FontStyleListBox.SelectedValue = style;
                FontStyleTextBox.Text = FontStyleListBox.SelectedItem.Text;

                StrikeoutChk.Checked = info.Strikeout;
                UnderlineChk.Checked = info.Underline;
                OverlineChk.Checked = info.Overline;

                SampleDiv.Style.Add("font-weight", info.Bold ? "bold" : "normal");
                SampleDiv.Style.Add("font-Style", info.Italic ? "Italic" : "normal");

                // Decorations are appended with leading spaces. Strikeout plus overline gives
                // line-through overline, and underline alone gives a leading space, which CSS
                // ignores.
                string decoration = string.Empty;
                if (info.Strikeout)
                {
                    decoration = "line-through";
                }
                if (info.Underline)
                {
                    decoration += " underline";
                }
                if (info.Overline)
                {
                    decoration += " overline";
                }
                if (decoration != string.Empty)
                {
                    SampleDiv.Style.Add("text-decoration", decoration);
                }
            }

            // Registered after all values and styles are set, so the client sees the final state
            // of each control.
            this.RegisterControlOnClient(FontFamilyListBox);
            this.RegisterControlOnClient(FontSizeListBox);
            this.RegisterControlOnClient(FontStyleListBox);
            this.RegisterControlOnClient(UnderlineChk);
            this.RegisterControlOnClient(StrikeoutChk);
            this.RegisterControlOnClient(OverlineChk);
            this.RegisterControlOnClient(FontFamilyTextBox);
            this.RegisterControlOnClient(FontSizeTextBox);
            this.RegisterControlOnClient(FontStyleTextBox);
            this.RegisterControlOnClient(SampleDiv);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Runs only while view state has no font. The query is parsed into dialog options, and a
        /// non-null object is stored through an as cast. An object of another type stores null, so
        /// the next access tries again.
        /// </summary>
        private void EnsureFontInfoWrapper()
        {
            if (ViewState["FontInfoWrapper"] == null)
            {
                ShowModalDialogOptions modal = new ShowModalDialogOptions(this, this.Request.Url.Query);
                if (modal.Object != null)
                {
                    FontInfoWrapper info = modal.Object as FontInfoWrapper;
                    ViewState["FontInfoWrapper"] = info;
                }
            }


        }

        #endregion
    }

}

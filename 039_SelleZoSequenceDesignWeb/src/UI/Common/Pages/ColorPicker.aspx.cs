/*
 * Sets a web-palette color picker's starting color from a query string value on the first load,
 * and on every render publishes the picker's client ID as a script variable. The value is read as
 * a hexadecimal ARGB integer when it parses as one. Otherwise WebColorConverter reads it as a
 * color name or an HTML color.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using System.Globalization;

namespace SelleZo.Sequence.Design.Web.UI.Common.Pages
{
    public class ColorPicker : SecuredSequencePageBase {
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ColorPickerPage;

        protected override void OnPreRender(EventArgs e) 
        {
            // The picker is looked up on the wizard's active page. When it is absent, no color is
            // set and no script is registered.
            SelleZo.Rad.Web.UI.RadColorPicker picker = WizardForm.ActivePage.FindControl<SelleZo.Rad.Web.UI.RadColorPicker>("colorPicker");

            if (picker != null) {
                if (IsPostBack == false) {
                    picker.PaletteModes = PaletteModes.WebPalette;

                    var options = new ColorPickerOptions(this, Request.Url.Query);
                    
                    Color color = Color.Empty;
                    string value = options.Value;
                    
                    if (!string.IsNullOrEmpty(value)) {
                        int integerColor = 0;
                        // AllowHexSpecifier accepts only bare hex digits, with no "#" or "0x". So
                        // "FF00FF00" parses and becomes alpha FF, red 00, green FF, blue 00. A
                        // value such as "#00FF00" or "Green" fails here and goes to the converter
                        // instead.
                        bool isInteger = int.TryParse(value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out integerColor);
                        
                        try {
                            if (isInteger)
                            {
                                color = Color.FromArgb(integerColor);
                            }
                            else
                            {
                                color = (Color)new WebColorConverter().ConvertFromInvariantString(value);
                            }
                        } catch {
                        }
                    }

                    // An empty value, or any conversion that throws, leaves Color.Empty, and that
                    // is still assigned to the picker.
                    picker.SelectedColor = color;
                }

                // This also runs on postbacks, so the client variable is always present. Reusing
                // the same type and key means a second registration in one request is ignored.
                ClientScript.RegisterStartupScript(typeof(Page), "js", "var colorPickerId = \"" + picker.ClientID + "\";", true);
            }

            base.OnPreRender(e);
        }
    }
}

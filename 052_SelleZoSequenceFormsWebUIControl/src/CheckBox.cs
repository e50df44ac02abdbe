/*
 * RadCheckBox whose AutoPostBack and RenderMode read from view state with fallbacks of false and
 * Lightweight, matching their DefaultValue attributes. Both setters store values through the base
 * properties.
 */
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    [ToolboxBitmap(typeof(CheckBox), "Toolbox.CheckBox.png")]
    [ToolboxData("<{0}:CheckBox runat=\"server\" Text=\"Checkbox\"></{0}:CheckBox>")]
    public class CheckBox : global::SelleZo.Rad.Web.UI.RadCheckBox
    {
        [DefaultValue(false)]
        public override bool AutoPostBack
        {
            get
            {
                return this.GetViewStateValue<bool>("AutoPostBack", false);
            }
            set
            {
                base.AutoPostBack = value;
            }
        }

        [DefaultValue(RenderMode.Lightweight)]
        public override RenderMode RenderMode
        {
            get
            {
                return this.GetViewStateValue<RenderMode>("RenderMode", RenderMode.Lightweight);
            }
            set
            {
                base.RenderMode = value;
            }
        }
    }
}

/*
 * RadButton whose RenderMode defaults to Lightweight. The getter returns the view-state value,
 * falling back to Lightweight when none is stored, and the setter writes through the base
 * property.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Drawing;

using SelleZo.Sequence.Forms.ComponentModel;
using SelleZo.Rad.Web.UI;
namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    [ToolboxBitmap(typeof(Button), "Toolbox.Button.png")]
    [ToolboxData("<{0}:Button runat=\"server\" Text=\"Button\"></{0}:Button>")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.ButtonDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.ButtonDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class Button : RadButton
    {
        [DefaultValue(RenderMode.Lightweight)]
        public override RenderMode RenderMode
        {
            get
            {
                // The fallback matches the DefaultValue attribute, so designers treat Lightweight
                // as the unchanged default.
                return this.GetViewStateValue<RenderMode>("RenderMode", RenderMode.Lightweight);
            }
            set
            {
                base.RenderMode = value;
            }
        }
    }
}

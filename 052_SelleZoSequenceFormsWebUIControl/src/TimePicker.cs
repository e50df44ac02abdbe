/*
 * A time picker that adds nothing to its base class beyond its toolbox markup and its designer,
 * toolbox and description attributes.
 */
namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Drawing;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Forms.ComponentModel;

    [ToolboxBitmap(typeof(TimePicker), "Toolbox.TimePicker.png")]
    [ToolboxData("<{0}:TimePicker runat=\"server\"></{0}:TimePicker>")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.TimePickerDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.TimePickerDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [Description("Time Picker")]
    public class TimePicker : RadTimePicker
    {
        public TimePicker()
        {
        }
    }
}

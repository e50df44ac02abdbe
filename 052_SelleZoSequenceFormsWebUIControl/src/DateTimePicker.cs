/*
 * Exposes the RadDateTimePicker control unchanged in the forms namespace. Only the attributes are
 * added: they give it a toolbox entry, icon and description, and name its design-time designer and
 * adapter types by assembly-qualified string.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.ComponentModel;
using SelleZo.Sequence.Forms.Web.UI.Controls.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    [ToolboxData("<{0}:DateTimePicker runat=\"server\"></{0}:DateTimePicker>")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.DateTimePickerDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.DateTimePickerDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ToolboxBitmap(typeof(DateTimePicker), "Toolbox.DateTimePicker.png")]
    [Description("Date and Time Picker")]
    public class DateTimePicker : RadDateTimePicker
    {
    }

}

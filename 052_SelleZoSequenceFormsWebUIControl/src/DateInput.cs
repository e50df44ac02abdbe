/*
 * Exposes the RadDateInput control unchanged in the forms namespace, adding only the attributes
 * that give it a toolbox entry, icon and description and name its design-time designer and adapter
 * types by assembly-qualified string.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.ComponentModel;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    [ToolboxData("<{0}:DateInput runat=\"server\"></{0}:DateInput>")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.DateInputDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.DateInputDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ToolboxBitmap(typeof(DateInput), "Toolbox.DateInput.png")]
    [Description("Date Input")]
    public class DateInput : RadDateInput
    {
    }
}

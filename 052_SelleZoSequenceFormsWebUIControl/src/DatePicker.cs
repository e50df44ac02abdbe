/*
 * Wraps RadDatePicker for the forms toolbox and overrides MinDate so that, when nothing is stored
 * in view state, the earliest selectable date falls back to a fixed value that matches the
 * DefaultValue attribute. Writing the property still goes through the base control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using SelleZo.Rad.Web;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.ComponentModel;
using SelleZo.Sequence.Forms.Web.UI.Controls.Adapters;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    [ToolboxData("<{0}:DatePicker runat=\"server\"></{0}:DatePicker>")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.DatePickerDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.DatePickerDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ToolboxBitmap(typeof(DatePicker), "Toolbox.DatePicker.png")]
    [Description("Date Picker")]   
    public class DatePicker : RadDatePicker
    {        
        [DefaultValue(typeof(DateTime), "1/1/1900")]
        [ClientControlProperty]
        [Category("Date Selection")]
        [Description("Gets or sets the earliest valid date for selection.")]
        public override DateTime MinDate
        {
            get
            {
                // The getter reads the "MinDate" view-state key itself and never calls the base
                // getter. A missing entry gives the same value that the DefaultValue attribute
                // declares.
                if (ViewState["MinDate"] == null)
                {
                    return new DateTime(1900, 1, 1);
                }
                return (DateTime)ViewState["MinDate"];
            }
            set 
            {
                // Assignments are stored through the base setter, not written to view state here.
                base.MinDate = value;
            }
        }
    }
}

/*
 * A text input locked to multi-line mode. TextMode and IsMultiLine are sealed so that they always
 * report multi-line, and the row count is five until a value has been set.
 */
namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Security.Permissions;
    using System.Drawing;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Forms.ComponentModel;

    [ToolboxBitmap(typeof(TextArea), "Toolbox.TextArea.png")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.TextAreaDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.TextAreaDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [Description("Text Area")]
    public class TextArea : RadTextBox
    {
        /// <summary>
        /// Returned by Rows whenever no "Rows" entry exists in ViewState.
        /// </summary>
        protected const int DefaultRowsValue = 5;

        public TextArea()
        {
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(InputMode.MultiLine)]
        public sealed override InputMode TextMode
        {
            get
            {
                return InputMode.MultiLine;
            }
            // The value is discarded, so TextMode cannot be changed from multi-line.
            set
            {
            }
        }

        public override int Rows
        {
            get
            {
                // Only an existing ViewState["Rows"] entry sends the read to the base class. A new
                // TextArea therefore reports 5 rows, and after Rows = 10 it reports the base
                // value.
                if (ViewState["Rows"] != null)
                {
                    return base.Rows;
                }
                return DefaultRowsValue;
            }
            set
            {
                base.Rows = value;
            }
        }

        protected sealed override bool IsMultiLine()
        {
            return true;
        }
    }
}

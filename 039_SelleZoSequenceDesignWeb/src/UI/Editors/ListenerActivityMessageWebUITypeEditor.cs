/*
 * Renders a listener activity's message property in the web property grid as a checkbox followed
 * by a "..." button that opens the message editing window. Both the read-only and the edit paths
 * call the base control creation first and then WrapControl. WrapControl moves the base checkbox
 * into a one-row, two-cell table and puts the button in the second cell. OnPreRender then enables
 * or disables the button to match whether the activity's message is enabled.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    public class ListenerActivityMessageWebUITypeEditor : WebUITypeEditor
    {
        private class MessageActivityPropertyGridCheckBoxItem : PropertyGridCheckBoxItem
        {
            /// <summary>
            /// Set by WrapControl; it stays null until one of the Create methods has run, which
            /// OnPreRender checks before touching it.
            /// </summary>
            private HtmlInputButton btn;

            public MessageActivityPropertyGridCheckBoxItem(System.ComponentModel.ITypeDescriptorContext context)
                : base(context)
            {
            }

            /// <summary>
            ///   An override to create a wrapper control around a read only control.
            /// </summary>
            protected override void CreateReadOnlyControl(Control container)
            {
                base.CreateReadOnlyControl(container);

                WrapControl(container);
            }

            /// <summary>
            ///   An override to create a wrapper control around an edit control.
            /// </summary>
            protected override void CreateEditControl(Control container)
            {
                base.CreateEditControl(container);

                WrapControl(container);
            }

            /// <summary>
            ///   A helper member to add the wrapper control and a new control (button).
            /// </summary>
            private void WrapControl(Control container)
            {
                // Create a table where the first cell will contain the checkbox
                // and a second cell that will contain a new button.
                HtmlTable table = new HtmlTable();
                table.Rows.Add(new HtmlTableRow());
                table.Rows[0].Cells.Add(new HtmlTableCell());
                table.Rows[0].Cells.Add(new HtmlTableCell());

                // The original checkbox must be removed from the container before it is added 
                // to the wrapper control.
                container.Controls.Remove(CheckBox);
                // The table takes the checkbox's place in the container, so the checkbox ends up
                // nested in the table's first cell.
                container.Controls.Add(table);

                // Add the checkbox control.
                table.Rows[0].Cells[0].Controls.Add(CheckBox);

                // Add the new input button control.
                btn = new HtmlInputButton();
                btn.Attributes.Add("value", "...");
                // Instance is cast to Activity, so this item relies on the edited object being an
                // activity; the options carry it and this item to the window reference.
                MessageActivityOpenWindowOptions options = new MessageActivityOpenWindowOptions((Activity)Instance, this);
                // Clicking the button runs the script that GetOpenWindowReference returns for
                // these options.
                btn.Attributes.Add("onclick", this.Page.ClientScript.GetOpenWindowReference(options));
                // The button is placed inside a label so the openWindowButton CSS class and a 10px
                // left margin apply around it.
                Label lbl = new Label();
                lbl.Controls.Add(btn);

                table.Rows[0].Cells[1].Controls.Add(lbl);
                lbl.CssClass = "openWindowButton";
                lbl.Style.Add(HtmlTextWriterStyle.MarginLeft, "10px");
            }

            protected override void OnPreRender(System.EventArgs e)
            {
                base.OnPreRender(e);

                if (btn != null)
                {
                    // Instance is cast to ListenerActivity here; a disabled message gets the
                    // button a disabled attribute, and an enabled one has that attribute removed.
                    if (((ListenerActivity)Instance).Message.Enabled == false)
                    {
                        btn.Attributes.Add("disabled", "disabled");
                    }
                    else
                    {
                        btn.Attributes.Remove("disabled");
                    }
                }
            }
        }

        /// <summary>
        /// Create a web UI value control.
        /// </summary>
        /// <returns>A web UI control</returns>
        public override object CreateValueControl(System.ComponentModel.ITypeDescriptorContext context)
        {
            return new MessageActivityPropertyGridCheckBoxItem(context);
        }

    }
}

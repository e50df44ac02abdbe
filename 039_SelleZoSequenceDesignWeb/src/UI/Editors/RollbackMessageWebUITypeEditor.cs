/*
 * Replaces a check-box grid item with one that puts the check box and a "..." button side by side
 * in a one-row table. At pre-render the button opens the rollback message window only when the
 * activity has a SendMessageActivityRollbackExtension with an enabled message; otherwise it is
 * rendered disabled. The button is created while child controls are built and is read later at
 * pre-render.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using SelleZo.Sequence.Design.Web.UI.Messaging;
    using SelleZo.Sequence.Activities;

    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;

    public class RollbackMessageWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new MessageActivityPropertyGridCheckBoxItem(context);
        }

        private class MessageActivityPropertyGridCheckBoxItem : WebControls.PropertyGridCheckBoxItem
        {
            /// <summary>
            /// This is null until WrapControl runs, which happens only through
            /// CreateReadOnlyControl or CreateEditControl.
            /// </summary>
            private HtmlInputButton openWizardButton;

            public MessageActivityPropertyGridCheckBoxItem(ITypeDescriptorContext context)
                : base(context) { }

            protected override void CreateChildControls()
            {
                // Exactly one of the two builders runs, and both end in WrapControl, so
                // openWizardButton exists in either mode.
                Control container = CreateContainerControl();

                if (IsGridReadOnly)
                {
                    CreateReadOnlyControl(container);
                    return;
                }
                else
                    CreateEditControl(container);
            }

            protected override void CreateReadOnlyControl(Control container)
            {
                base.CreateReadOnlyControl(container);

                WrapControl(container);
            }

            protected override void CreateEditControl(Control container)
            {
                base.CreateEditControl(container);

                WrapControl(container);
            }

            /// <summary>
            /// This must run after the base has created CheckBox. The check box is moved into the
            /// first cell, and the button, wrapped in a label styled "openWindowButton" with a 10px
            /// left margin, goes into the second cell.
            /// </summary>
            private void WrapControl(Control container)
            {
                HtmlTable tableWrapper = new HtmlTable();
                tableWrapper.Rows.Add(new HtmlTableRow());
                tableWrapper.Rows[0].Cells.Add(new HtmlTableCell());
                tableWrapper.Rows[0].Cells.Add(new HtmlTableCell());

                // The check box is detached from the container so that it renders only inside the
                // table cell.
                container.Controls.Remove(CheckBox);
                container.Controls.Add(tableWrapper);

                tableWrapper.Rows[0].Cells[0].Controls.Add(CheckBox);

                openWizardButton = new HtmlInputButton();
                openWizardButton.Attributes.Add("value", "...");

                Label lblWrapper = new Label();
                lblWrapper.Controls.Add(openWizardButton);

                tableWrapper.Rows[0].Cells[1].Controls.Add(lblWrapper);

                lblWrapper.CssClass = "openWindowButton";
                lblWrapper.Style.Add(HtmlTextWriterStyle.MarginLeft, "10px");
            }

            protected override void OnPreRender(System.EventArgs e)
            {
                // Calling this guarantees that CreateChildControls has run and openWizardButton is
                // set before its attributes are changed.
                EnsureChildControls();
                
                // The cast requires the grid instance to be an Activity. A missing extension, a
                // missing message or a disabled message all lead to the disabled branch.
                var rollbackListener = ((Activity)Instance).Extensions.Find<SendMessageActivityRollbackExtension>();

                if (rollbackListener == null || rollbackListener.Message == null || !rollbackListener.Message.Enabled)
                {
                    openWizardButton.Attributes.Remove("onclick");
                    openWizardButton.Attributes.Add("disabled", "disabled");
                }
                else
                {
                    var onclick = new RollbackMessageActivityOpenWindowOptions((Activity)Instance, this);

                    // The open-window script is built through the ScriptManager when the page has
                    // one, and through ClientScript otherwise.
                    var openWndRef = (ScriptManager.GetCurrent(Page) == null) ?
                                    SelleZo.Sequence.Design.Web.UI.UIExtensions.GetOpenWindowReference(Page.ClientScript, onclick)
                                    : SelleZo.Sequence.Design.Web.UI.UIExtensions.GetOpenWindowReference(ScriptManager.GetCurrent(Page), onclick);

                    // Each branch removes the other branch's attribute first, so the button never
                    // carries both disabled and onclick.
                    openWizardButton.Attributes.Remove("disabled");
                    openWizardButton.Attributes.Add("onclick", openWndRef);
                }

                base.OnPreRender(e);
            }
        }
    }
}

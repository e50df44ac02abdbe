/*
 * Edits a property through up to three child controls: an optional label, a value control (a text
 * box by default) and a "..." button whose client click comes from Options through
 * GetShowModalDialogReference. CreateControls builds them directly into the item. In edit mode a
 * text box commits changes through OnTextChanged, while a server-side button click is wired only
 * when the value control is not a text box. BindProperty copies the property's text into the value
 * control and label, OnPreRender sets AutoPostBack and the button's client script, and
 * RenderControl writes label, value and button into a one-row table.
 */
using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    [Serializable]
    public class PropertyGridShowModalDialogItem : PropertyGridItem
    {
        /// <summary>
        /// Settings for the client-side dialog; when null, OnPreRender sets no OnClientClick and
        /// the button keeps only its server behaviour.
        /// </summary>
        private ShowModalDialogOptions options;
        private Control labelControl;
        private Control valueControl;
        private Control buttonControl;

        public PropertyGridShowModalDialogItem(ITypeDescriptorContext context)
            : base(context)
        {
        }

        public ShowModalDialogOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        protected Control Label
        {
            get
            {
                this.EnsureChildControls();
                return labelControl;
            }
        }

        public Control Value
        {
            get
            {
                EnsureChildControls();
                return valueControl;
            }
        }

        protected Control Button
        {
            get
            {
                this.EnsureChildControls();
                return buttonControl;
            }
        }

        /// <summary>
        /// A derived item returning false gets no button; Button then stays null and
        /// RenderOpenWindowButton writes no cell.
        /// </summary>
        protected virtual bool CreateButton
        {
            get { return true; }
        }

        /// <summary>
        /// The child controls are added to the item itself rather than to a separate container.
        /// </summary>
        protected override Control CreateContainerControl()
        {
            return this;
        }

        protected override void CreateReadOnlyControl(Control container)
        {
            CreateControls(container);
        }

        protected override void CreateEditControl(Control container)
        {
            CreateControls(container);

            // Only a text box has a change event to hook; other value controls rely on the button
            // click instead.
            if (valueControl is TextBox)
            {
                ((TextBox)valueControl).TextChanged += new EventHandler(OnTextChanged);
                RegisterAsyncPostBackControl(valueControl);
            }
        }

        private void CreateControls(Control container)
        {
            string propertyName = PropertyDescriptor.Name;

            labelControl = CreateLabelControl();
            if (labelControl != null)
            {
                container.Controls.Add(labelControl);
            }

            valueControl = CreateValueControl();
            if (valueControl != null)
            {
                container.Controls.Add(valueControl);
                // The ID is set after the control joins the container: prefix plus property name,
                // e.g. "pttbWidth" for a property named Width.
                valueControl.ID = "pttb" + propertyName;
            }

            if (CreateButton)
            {
                buttonControl = CreateButtonControl();
                container.Controls.Add(buttonControl);
                buttonControl.ID = "ptb" + propertyName;

                // With a text box the value already posts through TextChanged, so the button gets
                // no server click; with another value control, such as a hidden field, the
                // button's postback through OnButtonClick is what commits the value.
                if ((buttonControl is Button) && !(valueControl is TextBox))
                {
                    ((Button)buttonControl).Click += new EventHandler(OnButtonClick);
                    RegisterAsyncPostBackControl(buttonControl);
                }
            }
        }

        protected virtual Control CreateLabelControl()
        {
            return null;
        }

        protected virtual Control CreateValueControl()
        {
            // The box is read-only when the grid is, so the read-only and edit paths can share
            // this one builder.
            return new TextBox { ReadOnly = IsGridReadOnly };
        }

        protected virtual Control CreateButtonControl()
        {
            return new Button();
        }

        protected virtual void OnButtonClick(object sender, EventArgs e)
        {
            // Reads whichever kind of value control was created; any other type leaves the
            // property unchanged.
            if (valueControl is HiddenField)
            {
                SetValue(((HiddenField)valueControl).Value);
            }
            else if (valueControl is TextBox)
            {
                SetValue(((TextBox)valueControl).Text);
            }
        }

        protected virtual void OnTextChanged(object sender, EventArgs e)
        {
            SetValue(((TextBox)valueControl).Text);
        }

        protected override void BindProperty()
        {
            string text = GetValueText();

            // A null text leaves every control as it is.
            if (text != null)
            {
                if (valueControl is HiddenField)
                {
                    ((HiddenField)valueControl).Value = text;
                    // With a hidden value the label is the only visible text: a Label or
                    // LiteralControl gets the encoded text, a Label also gets the raw text as
                    // tooltip, and any other ITextControl gets the text unencoded.
                    if ((labelControl is Label) || (labelControl is LiteralControl))
                    {
                        ((ITextControl)labelControl).Text = AntiXss.HtmlEncode(text);
                        if (labelControl is Label)
                        {
                            ((Label)labelControl).ToolTip = text;
                        }
                    }
                    else if (labelControl is ITextControl)
                    {
                        ((ITextControl)labelControl).Text = text;
                    }
                }

                if (valueControl is TextBox)
                {
                    ((TextBox)valueControl).Text = text;
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Going through the Value and Button properties calls EnsureChildControls, so the
            // controls exist here even if nothing built them earlier.
            TextBox tb = Value as TextBox;
            if (tb != null)
            {
                tb.AutoPostBack = true;
            }

            Button btn = Button as Button;
            if (btn != null)
            {
                btn.Text = "...";
                if (Options != null)
                {
                    // The page's ScriptManager is used when one exists; otherwise the script comes
                    // from the page's ClientScript manager.
                    if (ScriptManager.GetCurrent(this.Page) != null)
                    {
                        btn.OnClientClick = UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(this.Page), Options);
                    }
                    else
                    {
                        btn.OnClientClick = UIExtensions.GetShowModalDialogReference(this.Page.ClientScript, Options);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the default rendering: the control's own tag and attributes are not written,
        /// only this table and the children inside it.
        /// </summary>
        public override void RenderControl(HtmlTextWriter writer)
        {
            writer.Write("<table cellpadding=\"0\" cellspacing=\"0\" class=\"openWindowBox\">");
            writer.Write("<tr>");
            RenderOpenWindowText(writer, Label, Value);
            RenderOpenWindowButton(writer);
            writer.Write("</tr>");
            writer.Write("</table>");
        }

        protected virtual void RenderOpenWindowText(HtmlTextWriter writer, Control label, Control value)
        {
            writer.Write("<td class=\"openWindowText\">");
            if (label != null)
                label.RenderControl(writer);
            if (value != null)
                value.RenderControl(writer);
            writer.Write("</td>");
        }

        protected virtual void RenderOpenWindowButton(HtmlTextWriter writer)
        {
            Control button = Button;
            if (button != null)
            {
                writer.Write("<td class=\"openWindowButton\">");
                button.RenderControl(writer);
                writer.Write("</td>");
            }
        }
    }
}

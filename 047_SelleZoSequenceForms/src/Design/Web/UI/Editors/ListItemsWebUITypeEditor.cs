/*
 * Supplies a property-grid editor for list-item properties: CreateValueControl returns a grid item
 * that shows the current value in a text box beside a "..." button. The button's client click
 * calls editControlItems or editListItems in the designer view frame, passing the id of the owning
 * control's adapter. editControlItems is chosen when the property's component type has a direct
 * base type named ControlItemContainer. Child controls are created lazily through the Label, Value
 * and Button accessors, and RenderControl lays them out as a one-row table.
 */
namespace SelleZo.Sequence.Forms.Design.Web.UI.Editors {
    using System;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.ComponentModel;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System.Web.UI.WebControls;

    public class ListItemsWebUITypeEditor : IWebUITypeEditor {
        public object CreateValueControl(ITypeDescriptorContext context) {
            return new ListItemsPropertyGridItem(context);
        }

        private class ListItemsPropertyGridItem : PropertyGridItem {
            private Control labelControl;
            private Control valueControl;
            private Control buttonControl;

            /// <summary>
            /// Looks the adapter up on each access. Instance must be a Control, or the cast throws.
            /// </summary>
            private ControlDesignerAdapter ControlAdapter
            {
                get { return ControlDesignerAdapter.GetControlDesignerAdapter((Control)this.Instance); }
            }
            public ListItemsPropertyGridItem(ITypeDescriptorContext context)
                : base(context) {
            }

            protected Control Label {
                get {
                    this.EnsureChildControls();
                    return labelControl;
                }
            }

            public Control Value {
                get {
                    this.EnsureChildControls();
                    return valueControl;
                }
            }

            protected Control Button {
                get {
                    this.EnsureChildControls();
                    return buttonControl;
                }
            }

            /// <summary>
            /// Control ids come from the property name. For example, property Items gives
            /// "pttbItems" for the text box and "ptbItems" for the button.
            /// </summary>
            protected override void CreateChildControls() {
                Control container = CreateContainerControl();
                String id = base.PropertyDescriptor.Name;

                labelControl = CreateLabelControl();
                if (labelControl != null) {
                    container.Controls.Add(labelControl);
                }

                valueControl = CreateValueControl();
                if (valueControl != null) {
                    container.Controls.Add(valueControl);
                    valueControl.ID = "pttb" + id;
                }

                buttonControl = CreateButtonControl();
                container.Controls.Add(buttonControl);
                buttonControl.ID = "ptb" + id;

                // The server-side click is wired only when the value control is not a TextBox.
                // With the default TextBox it is not wired, so the button acts only through its
                // client script.
                if (this.buttonControl is Button && !(this.valueControl is TextBox)) {
                    ((Button)buttonControl).Click += new EventHandler(this.OnButtonClick);
                    this.RegisterAsyncPostBackControl(buttonControl);
                }
            }

            protected virtual Control CreateLabelControl() {
                return null;
            }

            protected virtual Control CreateValueControl() {
                // The text box is read-only whenever the grid is.
                return new TextBox() { ReadOnly = this.IsGridReadOnly };
            }

            protected virtual Control CreateButtonControl() {
                return new Button();
            }

            protected virtual void OnButtonClick(Object sender, EventArgs e) {
            }

            /// <summary>
            /// Assumes the value control is a TextBox. A null value text leaves the box's text
            /// unchanged.
            /// </summary>
            protected override void BindProperty() {
                String value = GetValueText();
                if (value != null) {
                    ((TextBox)valueControl).Text = value;
                }
            }

            protected override void OnPreRender(EventArgs e) {
                base.OnPreRender(e);
                
                // Reading Button creates the children if they do not exist yet.
                if (Button is Button) {
                    ((Button)Button).Text = "...";

                    // Only the immediate base type's simple name is compared, not the rest of the
                    // inheritance chain.
                    if (this.TypeDescriptorContext.PropertyDescriptor.ComponentType.BaseType.Name == "ControlItemContainer") {
                        ((Button)Button).OnClientClick = String.Format("javascript:window.parent.frames['DocumentWindow'].frames['designerViewFrame'].editControlItems(\"{0}\");", this.ControlAdapter.Id);
                    }
                    else { 
                        ((Button)Button).OnClientClick = String.Format("javascript:window.parent.frames['DocumentWindow'].frames['designerViewFrame'].editListItems(\"{0}\");", this.ControlAdapter.Id);
                    }
                }
            }

            /// <summary>
            /// Writes its own table instead of using the base rendering: the label and value share
            /// one cell and the button takes the next. A null label or value is simply left out.
            /// </summary>
            public override void RenderControl(HtmlTextWriter writer) {
                writer.Write("<table cellpadding=\"0\" cellspacing=\"0\" class=\"openWindowBox\">");
                writer.Write("<tr>");
                RenderOpenWindowText(writer);
                RenderWindowButton(writer);
                writer.Write("</tr>");
                writer.Write("</table>");
            }

            private void RenderOpenWindowText(HtmlTextWriter writer) {
                writer.Write("<td class=\"openWindowText\">");
                if (this.Label != null) {
                    this.Label.RenderControl(writer);
                }
                if (this.Value != null) {
                    this.Value.RenderControl(writer);
                }
                writer.Write("</td>");
            }

            private void RenderWindowButton(HtmlTextWriter writer) {
                writer.Write("<td class=\"openWindowButton\">");
                this.Button.RenderControl(writer);
                writer.Write("</td>");
            }
        }
    }
}

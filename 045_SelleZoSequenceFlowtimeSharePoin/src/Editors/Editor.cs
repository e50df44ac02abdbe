/*
 * Abstract base for the web part editors that provides the workflow engine and helpers for laying
 * out labelled input controls. CreateChildControls creates one UpdatePanel. Each helper builds a
 * control, wraps it in section panels styled by CSS class and appends it to that panel's content
 * container. Derived editors must call base.CreateChildControls before using any helper, because
 * the helpers write into the panel it creates.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    public abstract class Editor : EditorPart
    {
        /// <summary>
        /// Created in CreateChildControls and null before that.
        /// </summary>
        private UpdatePanel up;

        protected IWorkflowEngine Engine
        {
            get { return WorkflowRuntime.Engine; }
        }

        /// <summary>
        /// EnsureChildControls runs first, so derived classes receive the created panel rather than
        /// null.
        /// </summary>
        protected UpdatePanel UpdatePanel
        {
            get
            {
                EnsureChildControls();
                return up;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            up = new UpdatePanel();
            up.ChildrenAsTriggers = true;
            // With Conditional mode and ChildrenAsTriggers, postbacks from the panel's own child
            // controls refresh it, and it is not refreshed by every asynchronous postback on the
            // page.
            up.UpdateMode = UpdatePanelUpdateMode.Conditional;

            Controls.Add(up);
        }

        protected void CreateTextEditorPart(string id, string header, out TextBox textBox)
        {
            // The short overloads always add a dotted line and never add a validator.
            CreateTextEditorPart(id, header, true, null, out textBox);
        }

        protected void CreateTextEditorPart(string id, string header, bool addDottedLine, BaseValidator validator, out TextBox textBox)
        {
            textBox = new TextBox();
            textBox.ID = id;
            textBox.CssClass = "UserInput";

            CreateControlEditorPart(textBox, header, validator, addDottedLine);
        }

        protected void CreateBooleanEditorPart(string id, string header, out CheckBox checkBox)
        {
            CreateBooleanEditorPart(id, header, true, null, out checkBox);
        }

        protected void CreateBooleanEditorPart(string id, string header, bool addDottedLine, BaseValidator validator, out CheckBox checkBox)
        {
            checkBox = new CheckBox();
            checkBox.ID = id;
            // The header becomes the check box's own text. An empty header is passed on, so no
            // separate section head is drawn.
            checkBox.Text = header;
            checkBox.CssClass = "UserInput";

            CreateControlEditorPart(checkBox, string.Empty, validator, addDottedLine);
        }

        protected void CreateDropDownListEditorPart(string id, string header, bool addDottedLine, out DropDownList dropDownList)
        {
            dropDownList = new DropDownList();
            dropDownList.ID = id;
            dropDownList.CssClass = "UserInput";
            CreateControlEditorPart(dropDownList, header, null, addDottedLine);
        }
    
        protected void CreateSectionHeadEditorPart(string text)
        {
            var panel = new Panel();
            panel.Attributes.Add("class", "UserSectionHead");
            var label = new Label();
            label.Text = text;
            panel.Controls.Add(label);

            up.ContentTemplateContainer.Controls.Add(panel);
        }

        protected void CreateDottedLineEditorPart()
        {
            CreateDottedLineEditorPart(up.ContentTemplateContainer);
        }

        protected void CreateDottedLineEditorPart(Control container)
        {
            var panel = new Panel();
            panel.Style.Add("width", "100%");
            panel.CssClass = "UserDottedLine";
            container.Controls.Add(panel);
        }

        /// <summary>
        /// Builds a section head only for a non-empty header. It then builds a UserSectionBody
        /// panel that holds a UserControlGroup panel containing the control and any validator.
        /// </summary>
        protected void CreateControlEditorPart(Control control, string header, BaseValidator validator, bool addDottedLine)
        {
            EnsureChildControls();

            if (!string.IsNullOrEmpty(header))
                CreateSectionHeadEditorPart(header);

            var panel = new Panel();
            panel.CssClass = "UserSectionBody";

            var panel2 = new Panel();
            panel2.CssClass = "UserControlGroup";

            panel.Controls.Add(panel2);

            panel2.Controls.Add(control);

            if (control.ID != string.Empty && validator != null)
            {
                validator.ControlToValidate = control.ClientID;
                panel2.Controls.Add(validator);
            }

            up.ContentTemplateContainer.Controls.Add(panel);

            // The dotted line goes inside the section body, below the control group, and not
            // directly in the update panel.
            if (addDottedLine)
                CreateDottedLineEditorPart(panel);
        }
    }
}

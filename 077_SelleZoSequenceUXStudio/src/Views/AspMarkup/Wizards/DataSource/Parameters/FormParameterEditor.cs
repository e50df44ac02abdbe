/*
 * Edits a FormParameter's form field name through a text box added ahead of the base editor's
 * controls. Initialize copies FormField into the box. When the auto-posting box changes, its text
 * is written back to the parameter and OnParameterChange is raised.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class FormParameterEditor : StaticParameterEditor
    {
        private Label formValueLabel;

        private TextBox formValueTextBox;

        protected internal override Parameter CreateParameter()
        {
            return new FormParameter();
        }

        protected override void CreateParameterValueControls()
        {
            formValueLabel = new Label();
            formValueLabel.ID = "FormValueLabel";
            formValueLabel.Text = "FormField:";
            formValueLabel.SkinID = "InputLabel";
            Controls.Add(formValueLabel);

            formValueTextBox = new TextBox();
            formValueTextBox.ID = "FormValueTextBox";
            formValueTextBox.Width = Unit.Pixel(200);
            // AutoPostBack makes each edit post back at once, so TextChanged fires on the server.
            formValueTextBox.AutoPostBack = true;
            formValueTextBox.TextChanged += OnFormValueTextBoxTextChanged;
            Controls.Add(formValueTextBox);

            AddLineBreak();

            base.CreateParameterValueControls();
        }

        protected override void Initialize(Parameter parameter)
        {
            // The cast requires a FormParameter and throws otherwise; the text box must already be
            // created.
            var cookieParameter = (FormParameter) parameter;
            formValueTextBox.Text = cookieParameter.FormField;

            base.Initialize(parameter);
        }

        private void OnFormValueTextBoxTextChanged(object sender, EventArgs e)
        {
            ((FormParameter) Parameter).FormField = formValueTextBox.Text;
            // Raised after the field is stored, so listeners see the new value, an empty one
            // included.
            OnParameterChange();
        }
    }
}

/*
 * Edits a SessionParameter's session field name through a text box placed ahead of the base
 * editor's controls. Initialize fills the box from SessionField. When the box changes, it posts
 * back at once, stores its text and raises OnParameterChange.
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
    public class SessionParameterEditor : StaticParameterEditor
    {
        private Label sessionValueLabel;

        private TextBox sessionValueTextBox;

        protected internal override Parameter CreateParameter()
        {
            return new SessionParameter();
        }

        protected override void CreateParameterValueControls()
        {
            sessionValueLabel = new Label();
            sessionValueLabel.ID = "SessionValueLabel";
            sessionValueLabel.Text = "SessionField:";
            sessionValueLabel.SkinID = "InputLabel";
            Controls.Add(sessionValueLabel);

            sessionValueTextBox = new TextBox();
            sessionValueTextBox.ID = "SessionValueTextBox";
            sessionValueTextBox.Width = Unit.Pixel(200);
            // AutoPostBack sends TextChanged to the server as soon as the user leaves the edited
            // box.
            sessionValueTextBox.AutoPostBack = true;
            sessionValueTextBox.TextChanged += OnSessionValueTextBoxTextChanged;

            Controls.Add(sessionValueTextBox);
            AddLineBreak();

            // Base controls come after this row's line break.
            base.CreateParameterValueControls();
        }

        protected override void Initialize(Parameter parameter)
        {
            // Requires a SessionParameter and throws InvalidCastException otherwise; the box is
            // filled before the base Initialize runs.
            var sessionParameter = (SessionParameter) parameter;
            sessionValueTextBox.Text = sessionParameter.SessionField;

            base.Initialize(parameter);
        }

        private void OnSessionValueTextBoxTextChanged(object sender, EventArgs e)
        {
            ((SessionParameter) Parameter).SessionField = sessionValueTextBox.Text;
            // Fires even when the text is cleared, storing an empty field name.
            OnParameterChange();
        }
    }
}

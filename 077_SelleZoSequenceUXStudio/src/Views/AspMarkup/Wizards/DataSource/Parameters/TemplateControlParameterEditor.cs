/*
 * Gives the TemplateControlParameter a label and text box for the property name, placed before the
 * base editor's controls. Initialize copies PropertyName into the box. A changed box posts back at
 * once, its text is stored on the parameter, and OnParameterChange is raised.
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
    /// <summary>
    /// Edits a parameter that names a property to evaluate on a <see cref="System.Web.UI.TemplateControl"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class TemplateControlParameterEditor : StaticParameterEditor
    {
        private Label propertyValueLabel;

        private TextBox propertyValueTextBox;

        protected internal override Parameter CreateParameter()
        {
            return new TemplateControlParameter();
        }

        protected override void CreateParameterValueControls()
        {
            propertyValueLabel = new Label();
            propertyValueLabel.ID = "PropertyValueLabel";
            propertyValueLabel.Text = "PropertyName:";
            propertyValueLabel.SkinID = "InputLabel";
            Controls.Add(propertyValueLabel);

            propertyValueTextBox = new TextBox();
            propertyValueTextBox.ID = "PropertyValueTextBox";
            propertyValueTextBox.Width = Unit.Pixel(200);
            // AutoPostBack lets TextChanged fire on the server right after each edit instead of
            // waiting for another postback.
            propertyValueTextBox.AutoPostBack = true;
            propertyValueTextBox.TextChanged += OnPropertyValueTextBoxTextChanged;
            Controls.Add(propertyValueTextBox);

            AddLineBreak();

            base.CreateParameterValueControls();
        }

        protected override void Initialize(Parameter parameter)
        {
            // Throws InvalidCastException for any parameter that is not a
            // TemplateControlParameter; the text box must exist, so the controls are created
            // before this runs.
            var templateControlParameter = (TemplateControlParameter) parameter;
            propertyValueTextBox.Text = templateControlParameter.PropertyName;

            base.Initialize(parameter);
        }

        private void OnPropertyValueTextBoxTextChanged(object sender, EventArgs e)
        {
            ((TemplateControlParameter) Parameter).PropertyName = propertyValueTextBox.Text;
            // Called after PropertyName is stored, so handlers read the updated parameter, even an
            // empty name.
            OnParameterChange();
        }
    }
}

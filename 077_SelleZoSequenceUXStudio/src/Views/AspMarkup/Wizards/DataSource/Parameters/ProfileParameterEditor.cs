/*
 * Edits a ProfileParameter's property name through a text box placed ahead of the base editor's
 * controls, with its label on its own line above it. Initialize loads PropertyName into the box.
 * Each auto postback of a changed box writes the text back and raises OnParameterChange.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters
{
    public class ProfileParameterEditor : StaticParameterEditor
    {
        private Label profileValueLabel;

        private TextBox profileValueTextBox;

        protected internal override Parameter CreateParameter()
        {
            return new ProfileParameter();
        }

        protected override void CreateParameterValueControls()
        {
            profileValueLabel = new Label();
            profileValueLabel.ID = "ProfileValueLabel";
            profileValueLabel.Text = "PropertyName:";
            profileValueLabel.SkinID = "InputLabel";
            Controls.Add(profileValueLabel);

            // Unlike the sibling editors, this editor puts a line break after the label, so the
            // text box sits below it.
            AddLineBreak();

            profileValueTextBox = new TextBox();
            profileValueTextBox.ID = "ProfileValueTextBox";
            profileValueTextBox.Width = Unit.Pixel(200);
            profileValueTextBox.TextChanged += OnProfileValueTextBoxTextChanged;
            profileValueTextBox.AutoPostBack = true;
            Controls.Add(profileValueTextBox);

            AddLineBreak();

            base.CreateParameterValueControls();
        }

        private void OnProfileValueTextBoxTextChanged(object sender, EventArgs e)
        {
            ((ProfileParameter)Parameter).PropertyName = profileValueTextBox.Text;
            // Called after the new name is stored, so listeners read the updated parameter.
            OnParameterChange();
        }

        protected override void Initialize(Parameter parameter)
        {
            // Throws for any parameter that is not a ProfileParameter; the box must exist, so the
            // controls are created before Initialize runs.
            var cookieParameter = (ProfileParameter) parameter;
            profileValueTextBox.Text = cookieParameter.PropertyName;

            base.Initialize(parameter);
        }
    }
}

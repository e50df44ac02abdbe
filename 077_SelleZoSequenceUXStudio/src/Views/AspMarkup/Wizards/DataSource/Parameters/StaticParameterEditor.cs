/*
 * Editor for a plain Parameter whose value is a fixed default: one labeled text box that posts
 * back on change and writes its text into DefaultValue.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters
{
    public class StaticParameterEditor : ParameterSourceEditor
    {
        private Label valueLabel;

        private TextBox valueTextBox;

        #region Control Lifecycle Event Handlers

        protected override void OnPreRender(EventArgs e)
        {
            // Copies DefaultValue into the box on every render. A default carried over when
            // ParameterEditor switches the type therefore shows up here.
            valueTextBox.Text = Parameter.DefaultValue;
        }

        #endregion Control Lifecycle Event Handlers

        protected override void CreateParameterValueControls()
        {
            valueLabel = new Label();
            valueLabel.ID = "ValueLabel";
            valueLabel.Text = "Default Value:";
            valueLabel.SkinID = "InputLabel";
            Controls.Add(valueLabel);
            valueTextBox = new TextBox();
            valueTextBox.ID = "ValueTextBox";
            valueTextBox.TextChanged += OnValueTextBoxTextChanged;
            // Each edit posts back at once, so the change reaches the parameter and the owner's
            // preview right away.
            valueTextBox.AutoPostBack = true;
            valueTextBox.Width = Unit.Pixel(200);
            Controls.Add(valueTextBox);
            AddLineBreak();
        }

        protected internal override Parameter CreateParameter()
        {
            return new Parameter();
        }

        protected override void Initialize(Parameter parameter)
        {
            valueTextBox.Text = parameter.DefaultValue;
        }

        #region Event Handlers

        private void OnValueTextBoxTextChanged(object sender, EventArgs e)
        {
            // Writing into Parameter records the change in its tracked view state. The event then
            // lets the owner refresh its preview.
            this.Parameter.DefaultValue = valueTextBox.Text;
            base.OnParameterChange();
        }

        #endregion Event Handlers
    }
}

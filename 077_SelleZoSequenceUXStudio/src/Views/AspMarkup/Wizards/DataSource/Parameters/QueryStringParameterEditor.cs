/*
 * Edits a QueryStringParameter's query string field name through a text box placed ahead of the
 * base editor's controls. Initialize loads QueryStringField into the box. A changed box posts back
 * at once, stores its text in the parameter and raises OnParameterChange.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters
{
    public class QueryStringParameterEditor : StaticParameterEditor
    {
        private Label queryStringValueLabel;

        private TextBox queryStringValueTextBox;

        protected internal override Parameter CreateParameter()
        {
            return new QueryStringParameter();
        }

        protected override void CreateParameterValueControls()
        {
            queryStringValueLabel = new Label();
            queryStringValueLabel.ID = "QueryStringValueLabel";
            queryStringValueLabel.Text = "QueryStringField:";
            queryStringValueLabel.SkinID = "InputLabel";
            Controls.Add(queryStringValueLabel);

            queryStringValueTextBox = new TextBox();
            queryStringValueTextBox.ID = "QueryStringValueTextBox";
            queryStringValueTextBox.Width = Unit.Pixel(200);
            queryStringValueTextBox.AutoPostBack = true;
            queryStringValueTextBox.TextChanged += OnQueryStringValueTextBoxTextChanged;

            Controls.Add(queryStringValueTextBox);
            // The line break ends this row, so the base controls start on a new line.
            AddLineBreak();

            base.CreateParameterValueControls();
        }


        protected override void Initialize(Parameter parameter)
        {
            // Casts to QueryStringParameter and throws for any other type; it needs the text box
            // from CreateParameterValueControls.
            var cookieParameter = (QueryStringParameter) parameter;
            queryStringValueTextBox.Text = cookieParameter.QueryStringField;

            base.Initialize(parameter);
        }


        private void OnQueryStringValueTextBoxTextChanged(object sender, EventArgs e)
        {
            ((QueryStringParameter) Parameter).QueryStringField = queryStringValueTextBox.Text;
            // Runs after the field is stored, so handlers see the new value, empty text included.
            OnParameterChange();
        }
    }
}

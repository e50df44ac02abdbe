/*
 * Edits a CookieParameter's cookie name through a text box placed ahead of the base editor's
 * controls. Initialize copies CookieName into the box. When the auto-posting box changes, its text
 * is written back to the parameter and OnParameterChange is raised, which keeps parameter and box
 * in step across postbacks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters
{
    [SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources", Justification = "Implements IDisposable")]
    public class CookieParameterEditor : StaticParameterEditor
    {
        private Label cookieValueLabel;

        private TextBox cookieValueTextBox;

        protected internal override Parameter CreateParameter()
        {
            return new CookieParameter();
        }

        protected override void CreateParameterValueControls()
        {
            cookieValueLabel = new Label();
            cookieValueLabel.ID = "CookieValueLabel";
            cookieValueLabel.Text = "CookieName:";
            cookieValueLabel.SkinID = "InputLabel";
            Controls.Add(cookieValueLabel);

            cookieValueTextBox = new TextBox();
            cookieValueTextBox.ID = "CookieValueTextBox";
            cookieValueTextBox.Width = Unit.Pixel(200);
            cookieValueTextBox.TextChanged += OnCookieValueTextBoxTextChanged;
            cookieValueTextBox.AutoPostBack = true;
            Controls.Add(cookieValueTextBox);
            
            AddLineBreak();

            // The base controls are added after the cookie row's line break, so they render below
            // it.
            base.CreateParameterValueControls();
        }

        protected override void Initialize(Parameter parameter)
        {
            // The cast requires a CookieParameter and throws InvalidCastException otherwise; the
            // text box must already exist, so the controls are created before Initialize runs.
            var cookieParameter = (CookieParameter) parameter;
            cookieValueTextBox.Text = cookieParameter.CookieName;

            base.Initialize(parameter);
        }

        private void OnCookieValueTextBoxTextChanged(object sender, EventArgs e)
        {
            ((CookieParameter) Parameter).CookieName = cookieValueTextBox.Text;
            OnParameterChange();
        }
    }
}

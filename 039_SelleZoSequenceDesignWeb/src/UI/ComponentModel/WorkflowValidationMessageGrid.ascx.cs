/*
 * Validates the designer's component once and shows either a success panel or a grid of validation
 * messages. On the first pre-render the control runs the component's validator recursively and
 * marks itself initialized in view state, so later postbacks do not validate again. An empty
 * result hides the grid and shows the success panel. Otherwise the messages are sorted by source
 * and bound to the grid, whose row handler picks an icon for each message's severity.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.ComponentModel
{
    public class WorkflowValidationMessageGrid : SequenceUserControl
    {
        #region User Controls
        protected Panel ValidationSuccessPanel;
        protected Image Image1;
        protected Literal ValidationSuccessText;
        protected Panel ValidationMessagesGridPanel;
        protected Label lblValidationFailedHeader;
        protected GridView ValidationMessagesGridView;
        #endregion User Controls

        /// <summary>
        /// Kept in view state with a default of false, so the flag lasts across postbacks of the
        /// same page instance.
        /// </summary>
        protected bool Initialized
        {
            get { return this.ViewState.Get("initialized", false); }
            set { this.ViewState.Set<bool>("initialized", value); }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
            {
                ValidateWorkflow();
                // Set only after validation returns, so if validation throws, the flag stays
                // false.
                Initialized = true;
            }

            base.OnPreRender(e);
        }

        private void ValidateWorkflow()
        {
            // A direct cast, so a hosting page that does not implement IComponentPage throws
            // InvalidCastException here.
            var compPage = (IComponentPage)Page;
            var component = compPage.Host.Designer.Component;
            var errors = new ValidationContext(this, new ValidationErrorCollection(false))
            {
                Options = {IsRecursive = true}
            };
            // The validator is chosen for this component and host, and its results are collected
            // in the context's Errors.
            var validator = Validator.GetValidator(component, compPage.Host);
            validator.Validate(errors);

            if (errors.Errors.Count == 0)
            {
                ValidationMessagesGridPanel.Visible = false;
                ValidationSuccessPanel.Visible = true;

                // Replace swaps every "Process" in the success text, e.g. "Process is valid"
                // becomes "Activity is valid".
                if (component is Activity)
                    ValidationSuccessText.Text = ValidationSuccessText.Text.Replace("Process", "Activity");
            }
            else
            {
                if (component is Activity)
                    lblValidationFailedHeader.Text = lblValidationFailedHeader.Text.Replace("Process", "Activity");

                // OrderBy is a stable sort, so messages with the same Source keep the collection's
                // order.
                ValidationMessagesGridView.DataSource = errors.Errors.Cast<ValidationError>().OrderBy(s => s.Source);
                ValidationMessagesGridView.DataBind();
            }
        }

        protected void ValidationMessagesGridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows carry no message and are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var error = e.Row.DataItem as ValidationError;
                // The handler returns without changes if the bound item is not a ValidationError
                // or the row template has no IconImage control.
                if (error == null)
                    return;
                var iconImage = e.Row.FindControl<Image>("IconImage");
                if (iconImage == null)
                    return;

                switch (error.Level)
                {
                    case ValidationErrorLevel.Information:
                        iconImage.ImageUrl = "~/Web/UI/Resources/Images/ComponentModel/ValidationInformation.gif";
                        break;
                    case ValidationErrorLevel.Warning:
                        iconImage.ImageUrl = "~/Web/UI/Resources/Images/ComponentModel/ValidationWarning.gif";
                        break;
                    // Error and any other level not matched above get the error icon.
                    default:
                        iconImage.ImageUrl = "~/Web/UI/Resources/Images/ComponentModel/ValidationError.gif";
                        break;
                }
            }
        }
    }
}

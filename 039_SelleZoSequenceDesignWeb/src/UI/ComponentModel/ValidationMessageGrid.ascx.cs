/*
 * Validates the component open in the page's designer host and shows either a success panel or a
 * grid of errors sorted by source, each with an icon for its severity level. Validation runs
 * during the first pre-render only, and a ViewState flag keeps it from running again on postbacks.
 * The page must implement IComponentPage, or the cast in Validate throws.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.ComponentModel
{
	public partial class ValidationMessageGrid : SequenceUserControl
	{
		protected Boolean Initialized
		{
			// Kept in ViewState so the flag survives postbacks; a missing entry reads as false,
			// which causes the first validation.
			get { return ViewState.Get<Boolean>("initialized"); }
			set { ViewState.Set("initialized", value); }
		}

		protected override void OnPreRender(EventArgs e)
		{
			if(!Initialized)
			{
				Validate();
				// The flag is set after Validate, so an exception thrown during validation leaves
				// it false and the next render tries again.
				Initialized = true;
			}

			base.OnPreRender(e);
		}

		private void Validate()
		{
			// Get all the components in the designer.
			var designerPage = (IComponentPage)Page;
			var target = designerPage.Host.Designer.Component;

			// Create validation context.
			var validationContext = new ValidationContext(this, new ValidationErrorCollection(false));
			validationContext.Options.IsRecursive = true;

			// Validate.
			var validator = Validator.GetValidator(target, designerPage.Host);
			validator.Validate(validationContext);

			// Display a validation message or a success if no errors.
			if(validationContext.Errors.Count == 0)
			{
				ValidationMessagesGridPanel.Visible = false;
				ValidationSuccessPanel.Visible = true;

				if(target is Activity)
				{
					// For an Activity, the success text has "Process" replaced with "Activity", so
					// the markup text is expected to mention "Process".
					ValidationSuccessText.Text = ValidationSuccessText.Text.Replace("Process", "Activity");
				}
			}
			else
			{
				ValidationMessagesGridView.DataSource = validationContext.Errors.Cast<ValidationError>().OrderBy(s => s.Source);
				ValidationMessagesGridView.DataBind();
			}
		}

		protected void ValidationMessagesGridView_RowDataBound(Object sender, GridViewRowEventArgs e)
		{
			if(e.Row.RowType == DataControlRowType.DataRow)
			{
				var error = e.Row.DataItem as ValidationError;

				if(error != null)
				{
					var control = e.Row.FindControl<Image>("IconImage");

					if(control != null)
					{
					// Warning and Info have their own icons; Error and any other level fall
					// through to the error icon.
					switch (error.Level)
					{
						case ValidationErrorLevel.Warning:
								control.ImageUrl = "~/Shared Resources/images/RunTime/warning.png";
							break;
						case ValidationErrorLevel.Info:
								control.ImageUrl = "~/Web/UI/Resources/Images/ComponentModel/ValidationInformation.gif";
							break;
						default:
								control.ImageUrl = "~/Shared Resources/images/RunTime/error.png";
							break;
					}
				}
			}
		}
	}
}
}

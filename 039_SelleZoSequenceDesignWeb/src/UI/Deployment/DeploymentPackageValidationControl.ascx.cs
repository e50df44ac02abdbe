/*
 * Shows deployment validation messages in a grid, with three check boxes that filter the rows by
 * severity. The message collection is kept in view state through Errors, so it survives postbacks.
 * DataBind and the refresh button both rebuild the grid from it through BindGrid, which picks rows
 * according to the check box states. As each row binds, ItemDataBound sets an icon for the
 * message's level and can point the message link at a knowledge base address built by
 * GetKnowledgeBaseUrl. ShowSuccessPanel hides the grid panel and shows the success panel instead.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Deployment.ComponentModel;
using ValidationError = SelleZo.Sequence.Deployment.ComponentModel.ValidationError;
using ValidationErrorCollection = SelleZo.Sequence.Deployment.ComponentModel.ValidationErrorCollection;
using SelleZo.Sequence.Hosting;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Repository;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	public class DeploymentPackageValidationControl : SequenceUserControl
	{
        /// <summary>
        /// Read once per application domain from the "knowledgebase" app setting. When it is null
        /// or empty, ItemDataBound never calls GetKnowledgeBaseUrl and messages get no link.
        /// </summary>
        private static string knowledgebasePath = ConfigurationManager.AppSettings["knowledgebase"];

		protected Panel ValidationSuccessPanel;
		protected Literal lblMessage;
		protected Panel ValidationMessagesGridPanel;
		protected CheckBox chkShowErrors;
		protected CheckBox chkShowWarnings;
		protected CheckBox chkShowInformation;
		protected WizardButton btnRefresh;
		protected Label lblValidationFailedHeader;
		protected UpdatePanel updatePanel;
		protected RadGrid ValidationMessagesGridView;

		public string Message
		{
			get { return lblMessage.Text; }
			set { lblMessage.Text = value; }
		}

        public string ValidationFailedHeader
        {
            get { return this.lblValidationFailedHeader.Text; }
            set { this.lblValidationFailedHeader.Text = value; }
        }

		/// <summary>
		/// Kept in ViewState, so BindGrid can rebuild the grid on a refresh postback without the
		/// caller setting the collection again.
		/// </summary>
		public ValidationErrorCollection Errors
		{
			get { return (ValidationErrorCollection)ViewState["Errors"]; }
			set { ViewState["Errors"] = value; }
		}

		public void ShowSuccessPanel()
		{
			ValidationMessagesGridPanel.Visible = false;
			ValidationSuccessPanel.Visible = true;
		}

        /// <summary>
        /// Runs the base binding first, then fills the grid from Errors using the current filter.
        /// </summary>
        public override void DataBind()
		{
			base.DataBind();
			BindGrid();
		}

		private void BindGrid()
		{
			ValidationErrorCollection validationErrors = Errors;
			// With all three boxes checked, the stored collection is bound unchanged. Otherwise a
			// new list keeps each message whose level matches a checked box, in the original
			// order. For example, with only Warnings checked, the messages Error, Warning,
			// Information bind only the Warning.
			if (chkShowErrors.Checked && chkShowWarnings.Checked && chkShowInformation.Checked)
			{
				ValidationMessagesGridView.DataSource = validationErrors;
			}
			else
			{
				List<ValidationError> errorsToBind = new List<ValidationError>();
				foreach (ValidationError validationError in validationErrors)
				{
					// FatalError is grouped with Error, so both follow the errors check box.
					if (validationError.Level == ValidationErrorLevel.Error || 
						validationError.Level == ValidationErrorLevel.FatalError ||
						validationError.Level == ValidationErrorLevel.Error)
					{
						if(chkShowErrors.Checked)
						{
							errorsToBind.Add(validationError);
						}
					}
                    
					if (validationError.Level == ValidationErrorLevel.Warning && chkShowWarnings.Checked)
					{
						errorsToBind.Add(validationError);
					}
                    
					if (validationError.Level == ValidationErrorLevel.Information && chkShowInformation.Checked)
					{
						errorsToBind.Add(validationError);
					}
				}
				ValidationMessagesGridView.DataSource = errorsToBind;
			}
            
			// Runs after either branch, so the grid always reflects the data source just chosen.
			ValidationMessagesGridView.DataBind();
		}

		protected void ValidationMessagesGridView_ItemDataBound(object sender, GridItemEventArgs e)
		{
			// Only data rows are decorated; header, footer and other item types pass through
			// untouched.
			if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
			{
				ValidationError validationError = e.Item.DataItem as ValidationError;
				if (validationError != null)
				{
					var iconImage = e.Item.FindControl<Image>("IconImage");
					var messageLink = e.Item.FindControl<HyperLink>("linkMessage");
                    
					if (iconImage != null)
					{
						// Error, FatalError and ValidationFailed share the error icon. A level
						// with no case here leaves the image URL unset.
						switch (validationError.Level)
						{
							case ValidationErrorLevel.Warning: iconImage.ImageUrl = "~/Web/UI/Resources/Images/ComponentModel/ValidationWarning.gif"; break;
							case ValidationErrorLevel.Error:
							case ValidationErrorLevel.FatalError:
							case ValidationErrorLevel.ValidationFailed: iconImage.ImageUrl = "~/Web/UI/Resources/Images/ComponentModel/ValidationError.gif"; break;
							case ValidationErrorLevel.Information: iconImage.ImageUrl = "~/Web/UI/Resources/Images/ComponentModel/ValidationInformation.gif"; break;
						}
					}

                    if ((validationError.Level == ValidationErrorLevel.Warning)
                        || (validationError.Level == ValidationErrorLevel.Error)
                        || (validationError.Level == ValidationErrorLevel.Error)
                        || (validationError.Level == ValidationErrorLevel.FatalError))
                    {
                        // The link gets a target window and URL only when the message has a Url
                        // and a knowledge base path is configured. Otherwise only its text is set
                        // below.
                        if (!string.IsNullOrEmpty(validationError.Url))
                        {
                            if (!string.IsNullOrEmpty(knowledgebasePath))
                            {
                                messageLink.Target = "knowledgebase";
                                messageLink.NavigateUrl = this.GetKnowledgeBaseUrl(validationError);
                            }
                        }
                    }
                    // The message text is HTML-encoded, so markup in the message renders as plain
                    // text.
                    messageLink.Text = AntiXss.HtmlEncode(validationError.ErrorText); 
				}
			}
		}

        /// <summary>
        /// Joins the base path and the message Url with one slash between them. A base of "kb" or
        /// "kb/" with Url "page" both give "kb/page". Only the trailing slash of the base path is
        /// checked.
        /// </summary>
        private string GetKnowledgeBaseUrl(ValidationError error)
        {
            string linkUrl = null;
            if (knowledgebasePath.EndsWith("/"))
            {
                linkUrl = knowledgebasePath + error.Url;
            }
            else
            {
                linkUrl = knowledgebasePath + "/" + error.Url;
            }
             
            // A non-empty product key from the license context is encrypted and appended as the
            // ProductKey query parameter, together with a fixed LinkedId. An empty key returns the
            // plain joined URL.
            string installKey = WorkflowRuntimeEnvironment.LicenseContext.ProductKey;
            if (installKey != string.Empty)
            {
                string protectedInstallKey = Cryptography.Encrypt(installKey);
                return string.Format("{0}?ProductKey={1}&LinkedId=/LearnMoreNavigator.aspx", linkUrl, protectedInstallKey);
            }
            return linkUrl;
        }

		/// <summary>
		/// Reapplies the current check box filter to the stored Errors.
		/// </summary>
		protected void btnRefresh_Click(object sender, EventArgs e)
		{
			BindGrid();
		}

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registered as an async postback control, so a refresh click updates through the
            // UpdatePanel rather than as a full postback. This is done on every render.
            ScriptManager.GetCurrent(this.Page).RegisterAsyncPostBackControl(btnRefresh);
        }
	}
}

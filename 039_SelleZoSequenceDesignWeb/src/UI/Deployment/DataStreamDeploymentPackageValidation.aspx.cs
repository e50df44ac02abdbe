/*
 * Validates an uploaded data stream package when the page first loads. The package path arrives
 * encrypted in the query string and is decrypted; the import type is parsed from its enum name,
 * and the data stream id is optional. The deployment service checks the package against a
 * ValidationContext. The validation control then shows either its success panel or the collected
 * errors.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	using System;
	using SelleZo.Sequence.Deployment.ComponentModel;
	using SelleZo.Sequence.Deployment.Analytics;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using SelleZo.Sequence.Security;

	public class DataStreamDeploymentPackageValidation : DataStreamDeploymentPage
	{
		protected WizardForm WizardForm;
		protected WizardTemplatedPage DataStreamValidationPage;

		#region DeploymentPage members
		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to validate a package of a dashboard suite.";
		}
		#endregion

		protected void Page_Load(object sender, EventArgs e)
		{
			if (IsPostBack == false)
			{
				ValidateWorkflowDeploymentPackage();
			}
		}

		private void ValidateWorkflowDeploymentPackage()
		{
			var deploymentService = GetService<IDataStreamDeploymentService>();
			var validationContext = new ValidationContext(this);
			var validationControl = WizardForm.ActivePage.FindControl<DeploymentPackageValidationControl>("deploymentPackageValidationControl");

            var packagePath = Cryptography.Decrypt(Request["packagePath"]);
            // Enum.Parse throws when importType is missing or does not name a DataStreamImportType
            // member.
            var dataStreamImportType = (DataStreamImportType)Enum.Parse(typeof(DataStreamImportType), Request["importType"]);
            // Guid.Empty is passed to Validate when the request carries no dataStreamId.
            var dataStreamId = Guid.Empty;
            if (!string.IsNullOrEmpty(Request["dataStreamId"]))
            {
                dataStreamId = new Guid(Request["dataStreamId"]);
            }
			var valid = deploymentService.Validate(validationContext, packagePath, dataStreamImportType, dataStreamId);
			if (valid)
				validationControl.ShowSuccessPanel();
			else
			{
				// On failure the errors gathered in the context are bound to the control for
				// display.
				validationControl.Errors = validationContext.Errors;
				validationControl.DataBind();
			}
		}
	}
}

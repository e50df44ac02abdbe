/*
 * Validates a deployment package on first load and shows either a success panel or the list of
 * validation errors.
 */
using System;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	public partial class WorkflowDeploymentPackageValidation
		: DeploymentPage
	{
		protected override string GetPermissionViolationMessage()
		{
			return "You don't have sufficient permissions to validate a package of a workflow.";
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				ValidateWorkflowDeploymentPackage();
			}
		}

		private void ValidateWorkflowDeploymentPackage()
		{
			var deploymentService = GetService<IDeploymentService>();
			var context = new ValidationContext(this);
			var packageValidation = WizardForm.ActivePage.FindControl<DeploymentPackageValidationControl>("deploymentPackageValidationControl");
			// The package path arrives encrypted in the query string. importType must name an
			// ImportType member, and a missing workflowId means Guid.Empty.
			var packageFileName = SelleZo.Sequence.Security.Cryptography.Decrypt(Request["packagePath"]);
			var importType = (ImportType)Enum.Parse(typeof(ImportType), Request["importType"]);
			var workflowId = Guid.Empty;

			if (!string.IsNullOrEmpty(Request["workflowId"]))
			{
				workflowId = new Guid(Request["workflowId"]);
			}

			// Validate reports success through its return value and collects failures in the
			// context's Errors, which are then bound to the control.
			if (deploymentService.Validate(context, packageFileName, importType, workflowId))
			{
				packageValidation.ShowSuccessPanel();
			}
			else
			{
				packageValidation.Errors = context.Errors;
				packageValidation.DataBind();
			}
		}
	}
}

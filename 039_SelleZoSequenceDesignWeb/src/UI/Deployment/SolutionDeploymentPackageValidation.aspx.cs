/*
 * Runs in a popup that validates a deployment package and shows the result. On the first load it
 * decrypts the package path from the query string, reads the import type and the optional
 * solutionId, and calls the deployment service's Validate. Success shows the success panel;
 * failure binds the errors collected in the ValidationContext to the validation control.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Deployment.ComponentModel;
    using SelleZo.Sequence.Deployment.Solutions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.IO;
    using SelleZo.Sequence.Runtime;

    public class SolutionDeploymentPackageValidation : DeploymentPage
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage SolutionValidationPage;

        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to validate a package of a solution.";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                ValidateSolutionDeploymentPackage();
            }
        }

        private void ValidateSolutionDeploymentPackage()
        {
            ISolutionDeploymentService service = GetService<ISolutionDeploymentService>();

            // The context gathers the errors that Validate reports; they are read back only when
            // validation fails.
            ValidationContext context = new ValidationContext(this);
            DeploymentPackageValidationControl deploymentPackageValidationControl = WizardForm.ActivePage.FindControl<DeploymentPackageValidationControl>("deploymentPackageValidationControl");

            string packageFilePath = SelleZo.Sequence.Security.Cryptography.Decrypt(Request["packagePath"]);
            SolutionImportType Type;

            // This Enum.Parse is case-sensitive and throws when importType is missing or not a
            // SolutionImportType name.
            Type = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"]);
            // Stays Guid.Empty when solutionId is absent or empty; otherwise a malformed value
            // throws.
            Guid solutionId = Guid.Empty;

            if (!string.IsNullOrEmpty(Request["solutionId"]))
            {
                solutionId = new Guid(Request["solutionId"]);
            }

            if (service.Validate(context, packageFilePath, Type, solutionId))
            {
                deploymentPackageValidationControl.ShowSuccessPanel();
            }
            else
            {
                deploymentPackageValidationControl.Errors = context.Errors;
                deploymentPackageValidationControl.DataBind();
            }
        }
    }
}

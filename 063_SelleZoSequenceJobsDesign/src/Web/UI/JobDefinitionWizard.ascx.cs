/*
 * Hosts the job definition design views in a wizard, rendering them into the WizardContent
 * placeholder, and offers the page's validation summary to those views as a service on the
 * designer host.
 */
namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
    using SelleZo.Sequence.Design.Web;
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public class JobDefinitionWizard : JobDefinitionBaseWizard
    {
        protected System.Web.UI.WebControls.PlaceHolder WizardContent;
        protected ValidationSummary ValidationSummary;

        /// <summary>
        /// Runs once before the type is first used, so the resolution service is initialized before
        /// any wizard instance exists.
        /// </summary>
        static JobDefinitionWizard()
        {
            JobDefinitionResolutionService.EnsureInitialized();
        }

        protected override System.Web.UI.Control ViewPlaceHolder
        {
            get { return this.WizardContent; }
        }

        private JobDefinition Definition
        {
            get { return this.Component; }
        }

        public override void OnHostCreated()
        {
            base.OnHostCreated();

            // Registered under the ValidationSummary type, so any view with access to the host can
            // look it up by that type.
            this.Host.AddService(typeof(ValidationSummary), this.ValidationSummary);
        }
    }
}

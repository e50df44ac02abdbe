namespace SelleZo.Sequence.Analytics.Design.Publishing {

    public partial class DashboardPublishSSRS {

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WorkflowValidationPage;

        protected global::System.Web.UI.WebControls.CustomValidator PublishContextValidator;
    }
}

namespace SelleZo.Sequence.Analytics.Design.Publishing {

    public partial class DashboardPublish {

        protected global::System.Web.UI.UpdatePanel parentUpdatePanel;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::System.Web.UI.WebControls.CustomValidator PublishContextValidator;
    }
}

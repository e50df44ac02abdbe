namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    public partial class SAPConnectionStringsWizard
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ConnectionStringsPage;
    }
}

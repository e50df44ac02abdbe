namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Common
{
    public partial class TabularDataDebuggerVisualizer
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage XmlOutputPage;

        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
    }
}

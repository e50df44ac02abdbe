namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Common
{
    public partial class XmlStringWebDebuggerVisualizer
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;

        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage XmlOutputPage;
    }
}

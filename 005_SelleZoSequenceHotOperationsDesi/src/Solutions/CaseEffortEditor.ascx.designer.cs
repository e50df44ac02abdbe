namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions
{
    public partial class CaseEffortEditor
    {
        protected global::System.Web.UI.WebControls.Label EffortLabel;

        protected global::System.Web.UI.WebControls.Label EffortLabelExplain;

        protected global::SelleZo.Rad.Web.UI.RadNumericTextBox EffortTextBox;
    }
}

namespace SelleZo.Sequence.AppStudio
{
    public partial class ActivityToolbox
    {
        protected global::SelleZo.Sequence.Design.Web.UI.WebControls.Toolbox SequenceWorkflowDesigner;
    }
}

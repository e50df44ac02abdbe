namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class WorkflowUnsharing
    {
        protected global::System.Web.UI.WebControls.Literal DocumentTypeLiteral;
        protected global::System.Web.UI.WebControls.Literal IECompatModeLiteral;
    }
}

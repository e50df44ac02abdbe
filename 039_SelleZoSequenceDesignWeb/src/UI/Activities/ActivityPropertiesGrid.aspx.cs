/*
 * Declares the form and the workflow-element properties grid control for this ActivityPage. It
 * adds no behaviour of its own.
 */
namespace SelleZo.Sequence.Design.Web.UI.Activities
{
    /// <summary>
    /// Activity Properties Grid
    /// </summary>
    public partial class ActivityPropertiesGrid : ActivityPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected WorkflowElementPropertiesGrid Pg;
    }
}

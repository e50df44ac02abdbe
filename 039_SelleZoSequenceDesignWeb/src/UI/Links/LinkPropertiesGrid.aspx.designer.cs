namespace SelleZo.Sequence.Design.Web.UI.Links
{
    public partial class LinkPropertiesGrid
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected WorkflowElementPropertiesGrid Pg;
    }
}

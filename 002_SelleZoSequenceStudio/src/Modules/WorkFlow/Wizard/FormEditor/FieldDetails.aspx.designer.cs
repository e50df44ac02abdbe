namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public partial class FieldDetails
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl multipleSelection;

        protected global::System.Web.UI.HtmlControls.HtmlTable MainTable;

        protected global::System.Web.UI.HtmlControls.HtmlTable properties;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl titleBold;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl fieldsDiv;
    }
}

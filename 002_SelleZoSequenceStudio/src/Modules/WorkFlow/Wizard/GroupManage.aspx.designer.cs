namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard
{
    public partial class GroupManage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::System.Web.UI.WebControls.DropDownList drpGroups;

        protected global::System.Web.UI.WebControls.Button btnDeleteGroup;

        protected global::System.Web.UI.WebControls.TextBox txtGroupName;

        protected global::System.Web.UI.WebControls.Button btnNewGroup;

        protected global::System.Web.UI.WebControls.ListBox drpWfactList;

        protected global::System.Web.UI.WebControls.ListBox drpGroupActList;

        protected global::System.Web.UI.WebControls.Button btnSender;

        protected global::System.Web.UI.WebControls.Button btnDelete;
    }
}

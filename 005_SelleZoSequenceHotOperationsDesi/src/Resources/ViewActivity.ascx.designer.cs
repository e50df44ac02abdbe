namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Resources
{
    public partial class AssignResources
    {
        protected global::SelleZo.Sequence.Design.Web.UI.Obs.ObsTree ObsTree;

        protected global::System.Web.UI.WebControls.TextBox groupNameTextBox;

        protected global::System.Web.UI.WebControls.HiddenField groupIdHidden;

        protected global::System.Web.UI.WebControls.HiddenField GroupNameHidden;

        protected global::System.Web.UI.WebControls.CustomValidator GroupSelectedValidator;
    }
}

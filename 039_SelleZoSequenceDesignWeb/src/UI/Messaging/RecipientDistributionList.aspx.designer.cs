namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    public partial class RecipientDistributionList
    {
        protected global::System.Web.UI.UpdatePanel RecipientGridControlsUpdatePanel;

        protected global::System.Web.UI.WebControls.ListView RecipientGridControls;

        protected global::System.Web.UI.WebControls.Panel AddDistributionListPanel;

        protected global::System.Web.UI.WebControls.LinkButton AddDistributionListButton;
    }
}

namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class ChooseRecipients
    {
        protected global::System.Web.UI.WebControls.Image HeaderImage;
        protected global::System.Web.UI.WebControls.Label WindowTitleLabel;
        protected global::System.Web.UI.WebControls.Panel ChooseRecipientsContent;
        protected global::System.Web.UI.UpdatePanel UpdatePanel;
        protected global::SelleZo.Sequence.Client.Web.UI.Controls.RecipientPicker RecipientPicker;
        protected global::System.Web.UI.UpdatePanel RecipientsFieldUpdatePanel;
        protected global::System.Web.UI.WebControls.HiddenField RecHidden;
        protected global::System.Web.UI.WebControls.Button SaveAndCloseButton;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
    }
}

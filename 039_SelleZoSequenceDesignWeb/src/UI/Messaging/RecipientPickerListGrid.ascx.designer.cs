namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    public partial class RecipientPickerListGrid
    {
        protected global::System.Web.UI.UpdatePanel RecipientListUpdatePanel;

        protected global::SelleZo.Rad.Web.UI.RadGrid SelectedRecipientPickerListGrid;

        protected global::System.Web.UI.WebControls.ImageButton MoveUpImageButton;

        protected global::System.Web.UI.WebControls.ImageButton MoveDownImageButton;

        protected global::System.Web.UI.WebControls.ImageButton DeleteImageButton;

        protected global::SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker.RecipientPickerListEditor RecipientPickerListEditor;

        protected global::System.Web.UI.WebControls.Button AddListButton;
    }
}

using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    public partial class RecipientPickerTextBox
    {
        /// <summary>
        /// The manager of the picker's dialog window, and the window, which opens the picker page
        /// from the open button unless the text box sits in a modal dialog itself.
        /// </summary>
        private RadWindowManager windowManager;
        private ModalWindow8 recipientsWindow;
    }
}

/*
 * Reuses the mask editor dialog to edit a masked text box's display mask instead of its input
 * mask, and previews through the display mask parts' prompt.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class DisplayMaskEditorDialog : MaskEditorDialog
    {
        public DisplayMaskEditorDialog(RadMaskedTextBox maskedTextBox)
            : base(maskedTextBox)
        {
            // Overwrites the input mask that the base constructor placed here.
            txtMask.Text = maskedTextBox.DisplayMask;
        }

        protected override void UpdatePreview()
        {
            RadMaskedTextBox mtb = Component as RadMaskedTextBox;
            mtb.DisplayMask = txtMask.Text;
            txtPreview.Text = mtb.DisplayMaskParts.Prompt;
        }
    }
}

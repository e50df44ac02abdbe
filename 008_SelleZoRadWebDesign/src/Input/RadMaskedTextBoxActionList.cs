using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Smart-tag actions of the masked text box: editing its mask parts and its display mask parts
    /// (through the designer's collection editors), then the input controls' actions.
    /// </summary>
    internal class RadMaskedTextBoxActionList : InputActionList
    {
        private readonly MaskedTextBoxDesigner designer;

        public RadMaskedTextBoxActionList(MaskedTextBoxDesigner designer)
            : base(designer, designer.Component)
        {
            this.designer = designer;
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            items.Add(new DesignerActionMethodItem(this, "EditMaskParts", "Edit Mask Parts", "Mask", true));
            items.Add(new DesignerActionMethodItem(this, "EditDisplayMaskParts", "Edit Display Mask Parts", "Mask", true));
            CopyActionItemsTo(base.GetSortedActionItems(), items);
            return items;
        }

        public void EditMaskParts()
        {
            designer.ShowMaskPartsCollectionEditor();
        }

        public void EditDisplayMaskParts()
        {
            designer.ShowDisplayMaskPartsCollectionEditor();
        }
    }
}

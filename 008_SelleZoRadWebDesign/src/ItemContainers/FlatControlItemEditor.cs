using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Item editor of the containers whose items do not nest (list box, drop-down list). Where
    /// <see cref="CopyValueFromText"/> holds, an item whose Value is empty takes its Text as Value
    /// when the text is set.
    /// </summary>
    public class FlatControlItemEditor : ControlItemContainerEditor
    {
        public FlatControlItemEditor(ControlItemContainer controlItemContainer, ControlItemContainerDesigner designer)
            : base(controlItemContainer, designer)
        {
        }

        protected virtual bool CopyValueFromText
        {
            get { return true; }
        }

        protected override void OnItemTextChanged(ControlItem item)
        {
            if (CopyValueFromText && string.IsNullOrEmpty(item.Value))
            {
                item.Value = item.Text;
            }
        }
    }
}

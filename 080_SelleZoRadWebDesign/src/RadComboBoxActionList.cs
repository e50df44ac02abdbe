using System.ComponentModel;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Smart-tag actions of the combo box: those of every item container. The item
    /// container designer adapter recognises this list by its name and makes its
    /// "Edit Items" action call the client-side item editor.
    /// </summary>
    public class RadComboBoxActionList : ControlItemContainerActionList
    {
        public RadComboBoxActionList(ControlItemContainerDesigner designer, IComponent component)
            : base(designer, component)
        {
        }
    }
}

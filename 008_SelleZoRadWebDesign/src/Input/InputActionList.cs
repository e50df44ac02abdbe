using System.ComponentModel;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Smart-tag actions of an input control: the web controls' common actions (ajax resources,
    /// skin, online resources) for the "Input" product; the derived lists put their own items first.
    /// </summary>
    public class InputActionList : RadWebControlDesignerActionList
    {
        public InputActionList(ControlDesigner designer, IComponent component)
            : base(designer, component)
        {
        }

        protected override string ProductName
        {
            get { return "Input"; }
        }
    }
}

/*
 * Provides the design-time designer for RadSlider. It adds the slider's own smart-tag list after
 * the base ControlDesigner lists and turns off template editing for the control.
 */
using SelleZo.Rad.Web.UI;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
namespace SelleZo.Rad.Web.Design
{
    internal class RadSliderDesigner : System.Web.UI.Design.ControlDesigner
    {
        /// <summary>
        /// returns the DesignerActionList defined for this control designer.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // The collection is rebuilt on each access. Base lists come first, then a new
                // slider action list for this component.
                DesignerActionListCollection actionLists = new DesignerActionListCollection();

                actionLists.AddRange(base.ActionLists);
                actionLists.Add(new SelleZo.Rad.Web.Design.RadSliderDesignerActionList(this, this.Component));
                return actionLists;
            }
        }

        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);
            // Cleared after base initialization so the base setup cannot turn template editing
            // back on.
            SetViewFlags(ViewFlags.TemplateEditing, false);
        }
    }
}

using System.ComponentModel.Design;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Designer of the ajax loading panel: its smart tag holds the panel's display settings
    /// (<see cref="AjaxLoadingPanelActionList"/>) after the base actions.
    /// </summary>
    public class RadAjaxLoadingPanelDesigner : ControlDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection lists = new DesignerActionListCollection();
                lists.AddRange(base.ActionLists);
                lists.Add(new AjaxLoadingPanelActionList(this));
                return lists;
            }
        }
    }
}

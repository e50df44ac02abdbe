/*
 * Designer for RadImageEditor that exposes the base smart-tag action lists followed by a
 * RadImageEditorDesignerActionList.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    class RadImageEditorDesigner : ControlDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // The collection is built anew on each read, with the base lists first.
                var actionList = new DesignerActionListCollection();
                actionList.AddRange(base.ActionLists);
                actionList.Add(new RadImageEditorDesignerActionList(this, Component));
                return actionList;
            }
        }
    }
}

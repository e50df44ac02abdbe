/*
 * Attaches the spell control's own action list after the inherited lists of a plain control
 * designer.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    internal class RadSpellDesigner : ControlDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // A new collection is built on each read, so the spell list is created fresh every
                // time.
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(new RadSpellDesignerActionList(this, Component));
                return actionLists;
            }
        }
    }
}

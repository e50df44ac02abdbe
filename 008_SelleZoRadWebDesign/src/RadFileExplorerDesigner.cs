/*
 * Designer for the file explorer control that allows resizing and, on each read of ActionLists,
 * returns the base action lists followed by a new file explorer action list.
 */
using System.Collections.Generic;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadFileExplorerDesigner : ControlDesigner
    {
        public override bool AllowResize
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// A fresh collection is built on every read, base lists first.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actions = new DesignerActionListCollection();
                actions.AddRange(base.ActionLists);
                actions.Add(new RadFileExplorerDesignerActionList(this, Component));
                return actions;
            }
        }
    }
}

/*
 * Container designer for the dock zone that allows resizing and, on each read of ActionLists,
 * returns the base action lists followed by a new dock zone action list.
 */
using System.Collections.Generic;
using System.Web.UI.Design;
using System.Web.UI;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadDockZoneDesigner : ContainerControlDesigner
    {
        public override bool AllowResize
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// A new collection is built on every read, with the base lists first and the zone's own
        /// list last.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actions = new DesignerActionListCollection();
                actions.AddRange(base.ActionLists);
                actions.Add(new RadDockZoneDesignerActionList(this, Component));
                return actions;
            }
        }
    }
}

/*
 * Designer for the dock layout container. It allows resizing, appends the dock layout action list
 * after the base action lists, and gives the frame a width of 100 percent.
 */
using System.Collections.Generic;
using System.Web.UI.Design;
using System.Web.UI;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.Design
{
    internal class RadDockLayoutDesigner : ContainerControlDesigner
    {
        public override bool AllowResize
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds a fresh collection on every read: the base lists first, then one new dock layout
        /// action list.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actions = new DesignerActionListCollection();
                actions.AddRange(base.ActionLists);
                actions.Add(new RadDockLayoutDesignerActionList(this, Component));
                return actions;
            }
        }

        /// <summary>
        /// Holds the frame style after its first read, so the width change is applied once and the
        /// same object is returned afterwards.
        /// </summary>
        private Style _style;

        /// <summary>
        /// On the first read the base frame style is taken and its width set to 100 percent; later
        /// changes to the base style are not picked up because the cached object is returned.
        /// </summary>
        public override Style FrameStyle
        {
            get
            {
                if (_style == null)
                {
                    _style = base.FrameStyle;
                    _style.Width = Unit.Percentage(100);
                }

                return _style;
            }
        }
    }
}

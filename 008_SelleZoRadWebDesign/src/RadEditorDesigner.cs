/*
 * Designer for the editor control. It appends the editor's own action list to the base action
 * lists and offers Update, which other design-time code calls to refresh the designer after the
 * control has been changed outside the property grid.
 */
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace SelleZo.Rad.Web.Design
{
    public class RadEditorDesigner : ControlDesigner
    {
        #region Public Properties and Methods

        /// <summary>
        /// Adds editor specific commands to the design-time shortcut menu.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actions = new DesignerActionListCollection();
                actions.AddRange(base.ActionLists);
                actions.Add(new RadEditorDesignerActionList(this, Component));
                return actions;
            }
        }
        #endregion

        /// <summary>
        /// Forces updating the designer.
        /// </summary>
        public void Update()
        {
            // Marks the designer tag as not dirty, then raises a component-changed notification
            // with no member and no old or new values, so the host treats the whole component as
            // changed.
            Tag.SetDirty(false);
            RaiseComponentChanged(null, null, null);
        }
    }
}

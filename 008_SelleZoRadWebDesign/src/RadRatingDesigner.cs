/*
 * Supplies the rating control's design-time smart-tag actions: the base designer's lists followed
 * by a RadRatingDesignerActionList bound to this designer and its component.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.Compilation;

namespace SelleZo.Rad.Web.Design
{
    internal class RadRatingDesigner : ControlDesigner
    {
        #region Properties

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                
                actionLists.AddRange(base.ActionLists);
                // A new collection is built on every read.
                actionLists.Add(new RadRatingDesignerActionList(this, Component));
                
                return actionLists;
            }
        }

        #endregion
    }
}

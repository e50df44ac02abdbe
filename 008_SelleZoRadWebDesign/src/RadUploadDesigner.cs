/*
 * Gives a RadUpload its design-time smart tag by appending an action list to the inherited ones.
 * The list adds no items of its own: it only names the product "Upload" and leaves every action to
 * its base action list class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Drawing.Design;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    #region Designer Class

    public class RadUploadDesigner : ControlDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actions = new DesignerActionListCollection();
                actions.AddRange(base.ActionLists);

                actions.Add(new RadUploadDesignerActionList(this, this.Component));

                return actions;
            }
        }
    }
    #endregion

    #region Action List

    internal class RadUploadDesignerActionList : RadWebControlDesignerActionList
    {
        private RadUploadDesigner _designer = null;
        
        public RadUploadDesignerActionList(RadUploadDesigner designer, IComponent component) : base(designer, component) 
        {
            this._designer = designer;
        }

        /// <summary>
        /// This value is the only thing this list tells its base class about the control.
        /// </summary>
        protected override string ProductName
        {
            get
            {
                return "Upload";
            }
        }
    }

    #endregion
}

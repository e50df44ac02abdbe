/*
 * Shows a change-user grid as a web part. It adds one shared setting, the delegation log-on/off
 * page, which pre-render copies onto the grid control after the grid and base settings have been
 * applied.
 */
using System;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using SelleZo.Sequence.Controls;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItemAttribute(false)]
    public class ChangeUser : GridWebPart<ChangeUserGridControl>
    {
        /// <summary>
        /// Defaults to "/default.aspx". Because it is hidden from the browsable property pane, it
        /// is set through ChangeUserEditor.
        /// </summary>
        private string delegationLogOnOffPage = "/default.aspx";
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string DelegationLogOnOffPage 
        {
            get { return this.delegationLogOnOffPage; }
            set { this.delegationLogOnOffPage = value; }
        }

        /// <summary>
        /// Loads the grid template from the version-specific folder. A type mismatch yields null,
        /// and the null checks elsewhere then skip configuration.
        /// </summary>
        public override ChangeUserGridControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "ChangeUserGridControl.ascx") as ChangeUserGridControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>()
            {
                new ChangeUserEditor()
            };
        }

        


        /// <summary>
        /// The base call first applies culture, URL, paging, columns and menus. Only the delegation
        /// page is specific to this part.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                Control.DelegationLogOnOffPage = this.DelegationLogOnOffPage;
            }
        }

        
    }
}

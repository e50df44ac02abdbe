/*
 * Shows messages for a group by reusing the user-messages web part with a group-specific grid
 * template. It adds a per-user group ID and a cascade flag, which are copied onto the control when
 * it is a GroupMessagesGridControl.
 */
using System;
using System.Web.UI.WebControls.WebParts;

using System.ComponentModel;
using System.Collections.Generic;
using SelleZo.Sequence.Controls;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItemAttribute(false)]
    public class GroupMessages : UserMessages
    {
        private bool cascadeDown;
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public bool CascadeDown
        {
            get { return this.cascadeDown; }
            set { this.cascadeDown = value; }
        }

        /// <summary>
        /// Zero is the default until a group is chosen through GroupMessagesEditor.
        /// </summary>
        private int groupId = 0;
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public int GroupId
        {
            get { return this.groupId; }
            set { this.groupId = value; }
        }

        /// <summary>
        /// Loads the group template and returns it typed as the base grid control, so the inherited
        /// UserMessages members work with it unchanged.
        /// </summary>
        public override UserMessagesGridControl GetControl()
        {
           return this.Page.LoadControl(ControlTemplatesUrl + "GroupMessagesGridControl.ascx") as GroupMessagesGridControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>()
            {
                new GroupMessagesEditor()
            };
        }


        /// <summary>
        /// Control is typed as UserMessagesGridControl, so the type check guards the cast. With any
        /// other grid type, the group settings are silently skipped.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null && Control is GroupMessagesGridControl)
            {
                ((GroupMessagesGridControl)Control).CascadeDown = this.CascadeDown;
                ((GroupMessagesGridControl)Control).GroupId = this.GroupId;
            }
        }
    }
}

/*
 * A filterable grid web part for the user's messages in a UserMessagesGridControl. The view, item
 * type and StopLight are personalized per user. The search and variables flags are Shared, so one
 * value applies to all users. UserMessagesEditor edits them, and OnPreRender copies five of them
 * onto the grid control.
 */
using System;
using System.ComponentModel;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;
using SelleZo.Sequence.Flowtime.Controls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Flowtime.SharePoint.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.ProcessEngine.Search;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItemAttribute(false)]
    public class UserMessages : FilterableGridWebPart<UserMessagesGridControl>, IVariablesSupportedGrid
    {
        /// <summary>
        /// The Inbox view is shown until a user chooses another.
        /// </summary>
        private MessageInstanceViewType messageInstanceViewType = MessageInstanceViewType.Inbox;
        /// <summary>
        /// With no initializer, this starts at the enum's zero value.
        /// </summary>
        private MessageInstanceViewItemType messageInstanceViewItemType;
        /// <summary>
        /// StopLight starts at 15 and is handed to the control as is. No range is enforced here.
        /// </summary>
        private int stopLight = 15;
        private bool displaySearch = true;
        private bool displayVariables = true;
        private bool expandSearchArea;
                
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public MessageInstanceViewType MessageInstanceViewType
        {
            get { return messageInstanceViewType; }
            set { messageInstanceViewType = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public MessageInstanceViewItemType MessageInstanceViewItemType
        {
            get { return messageInstanceViewItemType; }
            set { messageInstanceViewItemType = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public int StopLight
        {
            get { return stopLight; }
            set { stopLight = value; }
        }

        /// <summary>
        /// Shared scope means a single stored value that applies to every user.
        /// </summary>
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public bool DisplaySearch
        {
            get { return displaySearch; }
            set { displaySearch = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public bool ExpandSearchArea
        {
            get { return expandSearchArea; }
            set { expandSearchArea = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public bool DisplayVariables
        {
            get { return displayVariables; }
            set { displayVariables = value; }
        }

        /// <summary>
        /// DisplayVariables is not among the values copied to the control here.
        /// </summary>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (this.Control != null)
            {
                this.Control.MessageInstanceViewItemType = this.MessageInstanceViewItemType;
                this.Control.MessageInstanceViewType = this.MessageInstanceViewType;
                this.Control.StopLight = this.StopLight;
                this.Control.DisplaySearch = this.DisplaySearch;
                this.Control.ExpandSearchArea = this.ExpandSearchArea;
            }
        }

        public override UserMessagesGridControl GetControl()
        {
            // The as cast yields null when the template is another type, so the null check in
            // OnPreRender guards against that.
            return this.Page.LoadControl(ControlTemplatesUrl + "UserMessagesGridControl.ascx") as UserMessagesGridControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>() { new UserMessagesEditor() };
        }
    }
}

/*
 * Shows an inbox summary control as a web part. Its one per-user setting, the inbox page, is
 * passed to the control at pre-render, and InboxSummaryEditor is offered to edit it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Controls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItemAttribute(false)]
    public class InboxSummary : BaseWebPart<InboxSummaryControl>
    {
        /// <summary>
        /// Defaults to "/inbox.aspx". User scope lets each person point the summary at their own
        /// inbox page.
        /// </summary>
        private string inboxPage = "/inbox.aspx";
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public string InboxPage 
        {
            get { return this.inboxPage; }
            set { this.inboxPage = value; }
        }

        public override InboxSummaryControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "InboxSummaryControl.ascx") as InboxSummaryControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>()
            {
                new InboxSummaryEditor()
            };
        }

        /// <summary>
        /// Runs after the base sets culture and the site URL, so both are already on the control
        /// when InboxPage is assigned.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                Control.InboxPage = this.InboxPage;
            }
        }
    }
}

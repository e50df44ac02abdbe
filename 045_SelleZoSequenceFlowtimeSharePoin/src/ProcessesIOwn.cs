/*
 * Shows a summary of processes the user owns as a web part. Its one shared setting, the target
 * page, is passed to the control at pre-render, and ProcessesIOwnEditor is offered to edit it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Controls;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItemAttribute(false)]
    public class ProcessesIOwn : BaseWebPart<ProcessesIOwnControl>
    {
        /// <summary>
        /// Defaults to "/OpenProcesses.aspx", the same default that ProcessesIStarted uses.
        /// </summary>
        private string processesIOwnPage = "/OpenProcesses.aspx";
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string ProcessesIOwnPage 
        {
            get { return this.processesIOwnPage; }
            set { this.processesIOwnPage = value; }
        }
        


        public override ProcessesIOwnControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "ProcessesIOwnControl.ascx") as ProcessesIOwnControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>()
            {
                new ProcessesIOwnEditor()
            };
        }

        /// <summary>
        /// Runs after the base sets culture and the site URL, then applies the page setting, which
        /// is the only part-specific value.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                Control.ProcessesIOwnPage = this.ProcessesIOwnPage;
            }
        }
    }
}

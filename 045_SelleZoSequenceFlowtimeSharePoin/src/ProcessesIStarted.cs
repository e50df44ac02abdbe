/*
 * Shows a summary of processes the user started as a web part. Its one shared setting, the target
 * page, is passed to the control at pre-render, and ProcessesIStartedEditor is offered as the
 * custom editor.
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
    public class ProcessesIStarted : BaseWebPart<ProcessesIStartedControl>
    {
        /// <summary>
        /// Defaults to "/OpenProcesses.aspx" and is stored once for all users of the part.
        /// </summary>
        private string processesIStartedPage = "/OpenProcesses.aspx";
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string ProcessesIStartedPage 
        {
            get { return this.processesIStartedPage; }
            set { this.processesIStartedPage = value; }
        }
        

        public override ProcessesIStartedControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "ProcessesIStartedControl.ascx") as ProcessesIStartedControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>()
            {
                new ProcessesIStartedEditor()
            };
        }

        /// <summary>
        /// The base call applies culture, text direction and the server-relative URL first, then
        /// this part adds its page setting.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                Control.ProcessesIStartedPage = this.ProcessesIStartedPage;
            }
        }
    }
}

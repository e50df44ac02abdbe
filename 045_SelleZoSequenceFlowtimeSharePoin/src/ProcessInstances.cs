/*
 * A web part that shows process instances in a ProcessInstancesGridControl. Its settings are
 * user-personalizable and hidden from the standard property pane because WebBrowsable is false.
 * They are edited through ProcessInstancesEditor instead. On each render, OnPreRender pushes every
 * setting onto the loaded grid control.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Resources;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    /// <summary>
    /// ToolboxItem(false) keeps this web part out of the designer toolbox.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class ProcessInstances : InstancesWebPart<ProcessInstancesGridControl>
    {
        /// <summary>
        /// This default is a relative page path, and it is used until a user personalizes the part.
        /// </summary>
        private string defaultMonitoringPageUrl = "monitoring/default.aspx";
        /// <summary>
        /// The workspace stays Guid.Empty until a user sets it.
        /// </summary>
        private Guid workspace;
        private bool displayQuickSearchArea = true;
        private bool expandQuickSearchArea = false;
        private bool displayMonitoringLink = true;
        /// <summary>
        /// The map starts as null and is passed to the control unchanged when no URLs have been
        /// configured.
        /// </summary>
        private Dictionary<Guid, string> monitoringPagesUrls = null;

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public string DefaultMonitoringPageUrl
        {
            get { return defaultMonitoringPageUrl; }
            set { defaultMonitoringPageUrl = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public Guid Workspace
        {
            get { return workspace; }
            set { workspace = value; }
        }
        
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public bool DisplayQuickSearchArea
        {
            get { return displayQuickSearchArea; }
            set { displayQuickSearchArea = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public bool ExpandQuickSearchArea
        {
            get { return expandQuickSearchArea; }
            set { expandQuickSearchArea = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public bool DisplayMonitoringLink
        {
            get { return displayMonitoringLink; }
            set { displayMonitoringLink = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public Dictionary<Guid, string> MonitoringPagesUrls
        {
            get { return monitoringPagesUrls; }
            set { monitoringPagesUrls = value; }
        }

        public override ProcessInstancesGridControl GetControl()
        {
            // The grid is loaded from an .ascx file under ControlTemplatesUrl. The as cast returns
            // null if the template produces another type, and OnPreRender checks for that null.
            return this.Page.LoadControl(ControlTemplatesUrl + "ProcessInstancesGridControl.ascx") as ProcessInstancesGridControl;
        }

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>() { new ProcessInstancesEditor() };
        }

        /// <summary>
        /// Settings are copied here, after the editor parts have applied any changes, so the grid
        /// renders with the current personalized values.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                Control.DefaultMonitoringPageUrl = DefaultMonitoringPageUrl;
                Control.WorkspaceId = Workspace;
                Control.DisplayQuickSearchArea = DisplayQuickSearchArea;
                Control.ExpandQuickSearchArea = ExpandQuickSearchArea;
                Control.DisplayMonitoringLink = DisplayMonitoringLink;
                Control.MonitoringPagesUrls = MonitoringPagesUrls;
            }
        }
    }
}

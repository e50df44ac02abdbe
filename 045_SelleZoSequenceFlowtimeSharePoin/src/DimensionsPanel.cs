/*
 * Wraps a dimensions control in a web part. It stores a dashboard ID, a workflow space ID, a
 * repeat direction and a column count as shared personalization. During pre-render it copies these
 * onto the control together with a client event name derived from the part's ID. DimensionsEditor
 * is offered as the custom editor for these hidden properties.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;

using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItem(false)]
    public class DimensionsPanel : BaseWebPart<DimensionsControl>
    {
        /// <summary>
        /// Both Guids default to Guid.Empty until set, and the empty value is passed to the control
        /// as is.
        /// </summary>
        private Guid dashboardId;
        private Guid workflowSapceId;
        private RepeatDirection direction;
        /// <summary>
        /// The column count defaults to 3 and is not validated here, so zero or negative values
        /// reach the control unchanged.
        /// </summary>
        private int countColumns = 3;

        /// <summary>
        /// Adds nothing beyond the base behaviour, which adds the control or the unauthenticated
        /// placeholder.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();            
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public Guid DashboardId
        {
            get { return this.dashboardId; }
            set { this.dashboardId = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public Guid WorkflowSpaceId
        {
            get { return this.workflowSapceId; }
            set { this.workflowSapceId = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public RepeatDirection RepeatDirection
        {
            get { return direction; }
            set { direction = value; }
        }

        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public int CountColumns
        {
            get { return this.countColumns; }
            set { this.countColumns = value; }
        }

        /// <summary>
        /// Derived from the part ID, for example "Dims1" becomes "Dims1Filter". Each panel
        /// therefore gets a distinct event name, and it changes if the part ID changes.
        /// </summary>
        public string FilterClientEventName
        {
            get { return this.ID + "Filter"; }
        }

        public override DimensionsControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "DimensionsControl.ascx") as DimensionsControl;
        }

        /// <summary>
        /// Applied after the base culture and URL settings. The dashboard ID is read from the field
        /// directly, which is the same value the DashboardId property returns.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                Control.DashboardId = this.dashboardId;
                Control.FilterClientEventName = this.FilterClientEventName;
                Control.WorkflowSpaceId = this.WorkflowSpaceId;
                Control.Direction = this.RepeatDirection;
                Control.CountColumns = this.CountColumns;
            }
        }
                

        protected override List<EditorPart> GetEditors()
        {
            return new List<EditorPart>()
            {
                new DimensionsEditor()
            };
        }
    }
}

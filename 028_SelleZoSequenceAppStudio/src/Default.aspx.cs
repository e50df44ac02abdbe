/*
 * Hosts the App Studio designer page for one workflow and finds which workflow element the query
 * string points at. Element ids are read from the query string. Comments, swimlanes, labels and
 * containers are looked up in the diagram named by "diagramId", or in the root diagram if none is
 * given. Before rendering, the page sets its title and the widths of the side panes from the
 * designer options. It also gives each child control a read-only flag based on the user's
 * design-time permissions.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.AppStudio.DesignerOption;
using SelleZo.Sequence.AppStudio.Diagrams;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Diagrams;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.AppStudio
{
    public partial class Default : WorkflowPageBase<WorkflowElement>
    {
        /// <summary>
        /// Width used for a pane that is hidden in the designer options; expanded panes get 250
        /// pixels.
        /// </summary>
        private static readonly Unit CollapasedSidebarSize = Unit.Pixel(32);
        private static readonly Unit ExpandedSidebarSize = Unit.Pixel(250);

        /// <summary>
        /// The ids are tested in a fixed order and the first non-empty one wins: activity, link,
        /// comment, swimlane, label, container, then the workflow itself. Null is returned when
        /// none is given.
        /// </summary>
        protected override WorkflowElement GetWorkflowElement(IWorkflowDesignService service)
        {
            if (this.ActivityId != Guid.Empty)
                return this.Workflow.GetActivity(this.ActivityId);
            if (this.LinkId != Guid.Empty)
                return this.Workflow.GetLink(this.LinkId);
            if (this.CommentId != Guid.Empty)
                return this.GetDiagram().GetWorkflowDiagramElement(this.CommentId);
            if (this.SwimlaneId != Guid.Empty)
                return this.GetDiagram().GetWorkflowDiagramElement(this.SwimlaneId);
            if (this.LabelId != Guid.Empty)
                return this.GetDiagram().GetWorkflowDiagramElement(this.LabelId);
            if (this.ContainerId != Guid.Empty)
                return this.GetDiagram().GetWorkflowDiagramElement(this.ContainerId);
            if (this.WorkflowId != Guid.Empty)
                return this.Workflow;

            return null;
        }

        protected Guid ActivityId
        {
            get { return GetWorkflowElementId("activityId"); }
        }

        protected Guid LinkId
        {
            get { return GetWorkflowElementId("linkId"); }
        }

        protected Guid WorkflowId
        {
            get { return GetWorkflowElementId("workflowId"); }
        }

        protected Guid CommentId
        {
            get { return GetWorkflowElementId("commentId"); }
        }

        protected Guid SwimlaneId
        {
            get { return GetWorkflowElementId("swimlaneId"); }
        }

        protected Guid LabelId
        {
            get { return GetWorkflowElementId("labelId"); }
        }

        public Guid ContainerId
        {
            get { return GetWorkflowElementId("containerId"); }
        }

        public Guid DiagramId
        {
            get { return GetWorkflowElementId("diagramId"); }
        }

        /// <summary>
        /// Each call reads the query string again, with the id starting as Guid.Empty; the callers
        /// treat Guid.Empty as meaning no id was given.
        /// </summary>
        private Guid GetWorkflowElementId(string name)
        {
            Guid id = Guid.Empty;
            GuidUtil.TryParse(Request.QueryString[name], out id);
            return id;
        }

        private WorkflowDiagram GetDiagram()
        {
            Guid id = this.DiagramId;
            WorkflowDiagram diagram = null;

            if (id != Guid.Empty)
                diagram = this.Workflow.GetChildDiagram(id);
            else
                diagram = this.Workflow.Diagram;

            return diagram;
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Title = string.Format("{0} - App Studio @{1}", this.Workflow.Name, this.Request.Url.Host);
            WorkflowDesignerOptions designer = GetService<IDesignerOptionServiceWrapper>().GetWorkflowDesigner().DesignerOptions as WorkflowDesignerOptions;
            // Window 0 holds the activities pane and window 2 the properties pane; each is 32
            // pixels when hidden and 250 when shown.
            ApplicationWindow.Windows[0].Width = designer.HideActivitiesPane ? CollapasedSidebarSize : ExpandedSidebarSize;
            ApplicationWindow.Windows[2].Width = designer.HidePropertiesPane ? CollapasedSidebarSize : ExpandedSidebarSize;
        }

        private bool IsReadOnly()
        {
            // Editing is allowed only when HasDesignTimePermissions grants the Edit and View
            // actions on this workflow.
            return !this.HasDesignTimePermissions(this.Workflow, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);
        }

        /// <summary>
        /// Each PreRender handler works out the permission again and passes it to the control that
        /// raised the event.
        /// </summary>
        protected void OnActivityToolboxPreRender(object sender, System.EventArgs e)
        {
            (sender as ActivityToolbox).IsReadOnly = this.IsReadOnly();
        }

        protected void OnWorfklowPropertiesGridPreRender(object sender, System.EventArgs e)
        {
            (sender as WorkflowPropertiesGrid).IsReadOnly = this.IsReadOnly();
        }

        protected void OnWorkflowDiagramsPreRender(object sender, System.EventArgs e)
        {
            (sender as WorkflowDiagrams).IsReadOnly = this.IsReadOnly();
        }
    }
}

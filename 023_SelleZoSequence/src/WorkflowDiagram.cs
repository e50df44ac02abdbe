using System;
using System.ComponentModel;
using SelleZo.Sequence.Diagrams;

namespace SelleZo.Sequence
{
    /// <summary>
    /// A drawing of (part of) a workflow: shapes for its activities, links, lanes and labels.
    /// </summary>
    [Serializable]
    public class WorkflowDiagram : WorkflowElement
    {
        [Browsable(false)]
        public Guid Id
        {
            get { return GetGuid("Id"); }
        }

        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }

        [Browsable(false)]
        public virtual WorkflowDiagramType Type
        {
            get { return WorkflowDiagramType.Primary; }
        }

        [Browsable(false)]
        public Workflow Workflow
        {
            get { return Parent as Workflow; }
        }

        [Browsable(false)]
        public WorkflowDiagramElementCollection Elements
        {
            get { return GetOrCreate<WorkflowDiagramElementCollection>("Elements"); }
        }

        /// <summary>
        /// The shape with this element id on this diagram; null when there is none.
        /// </summary>
        public WorkflowDiagramElement GetWorkflowDiagramElement(Guid elementId)
        {
            return Elements[elementId];
        }

        /// <summary>
        /// The shape of the activity with this id on this diagram; null when the diagram does not show it.
        /// </summary>
        public ActivityWorkflowDiagramElement GetActivityDiagramElement(Guid activityId)
        {
            foreach (var element in Elements)
            {
                var activityElement = element as ActivityWorkflowDiagramElement;
                if (activityElement != null && activityElement.ActivityRef.ToId == activityId)
                {
                    return activityElement;
                }
            }

            return null;
        }

        internal void RegisterActivity(ActivityWorkflowDiagramElement element)
        {
            Workflow?.DiagramManager.RegisterActivity(element);
        }

        internal void UnregisterActivity(ActivityWorkflowDiagramElement element)
        {
            Workflow?.DiagramManager.UnregisterActivity(element);
        }

        internal void RegisterLink(LinkWorkflowDiagramElement element)
        {
            Workflow?.DiagramManager.RegisterLink(element);
        }

        internal void UnregisterLink(LinkWorkflowDiagramElement element)
        {
            Workflow?.DiagramManager.UnregisterLink(element);
        }

        internal void RegisterContainer(ContainerWorkflowDiagramElement element)
        {
            Workflow?.DiagramManager.RegisterContainer(element);
        }

        internal void UnregisterContainer(ContainerWorkflowDiagramElement element)
        {
            Workflow?.DiagramManager.UnregisterContainer(element);
        }

        protected override void Init()
        {
            base.Init();

            // A new diagram gets its id and stores its kind, which the factory reads back.
            if (GetGuid("Id") == Guid.Empty)
            {
                Set("Id", Guid.NewGuid());
                Set("Type", Type);
            }
        }
    }
}

/*
 * Holds, per element kind, the decorators that diagram decorators register. The view factory fills
 * it once in its constructor and then runs the matching list for every view it builds.
 */
namespace SelleZo.Sequence.Diagrams.Web
{
    using System.Collections.Generic;
    
    public sealed class WorkflowDiagramElementDecoratorManager
    {
        /// <summary>
        /// Each list starts null and is created by its property getter on first access, so a caller
        /// never sees null and an unused kind costs no list.
        /// </summary>
        private List<IActivityWorkflowDiagramElementDecorator> activityDecorators;
        private List<ICommentWorkflowDiagramElementDecorator> commentDecorators;
        private List<ISwimlaneWorkflowDiagramElementDecorator> swimlaneDecorators;
        private List<ILabelWorkflowDiagramElementDecorator> labelDecorators;
        private List<IContainerWorkflowDiagramElementDecorator> containerDecorators;
        private List<ILinkWorkflowDiagramElementDecorator> linkDecorators;

        /// <summary>
        /// Internal so only this assembly creates a manager; the view factory makes one per factory
        /// instance.
        /// </summary>
        internal WorkflowDiagramElementDecoratorManager()
        {
        }

        /// <summary>
        /// Read by the factory when building activity views; each entry also receives the Activity
        /// object, not just the element.
        /// </summary>
        public List<IActivityWorkflowDiagramElementDecorator> ActivityDecorators
        {
            get
            {
                if(activityDecorators == null)
                {
                    activityDecorators = new List<IActivityWorkflowDiagramElementDecorator>();
                }

                return activityDecorators;
            }
        }

        /// <summary>
        /// Run for comment elements after their Title and TypeId are set.
        /// </summary>
        public List<ICommentWorkflowDiagramElementDecorator> CommentDecorators
        {
            get
            {
                if(commentDecorators == null)
                {
                    commentDecorators = new List<ICommentWorkflowDiagramElementDecorator>();
                }

                return commentDecorators;
            }
        }

        public List<ISwimlaneWorkflowDiagramElementDecorator> SwimlaneDecorators
        {
            get
            {
                if(swimlaneDecorators == null)
                {
                    swimlaneDecorators = new List<ISwimlaneWorkflowDiagramElementDecorator>();
                }

                return swimlaneDecorators;
            }
        }

        public List<ILabelWorkflowDiagramElementDecorator> LabelDecorators
        {
            get
            {
                if(labelDecorators == null)
                {
                    labelDecorators = new List<ILabelWorkflowDiagramElementDecorator>();
                }

                return labelDecorators;
            }
        }

        /// <summary>
        /// Run by the factory for container views, after the container's start and end event ids
        /// are mapped.
        /// </summary>
        public List<IContainerWorkflowDiagramElementDecorator> ContainerDecorators
        {
            get
            {
                if(containerDecorators == null)
                {
                    containerDecorators = new List<IContainerWorkflowDiagramElementDecorator>();
                }

                return containerDecorators;
            }
        }

        /// <summary>
        /// Run only for links that the factory actually turns into a LinkView; dropped links never
        /// reach these decorators.
        /// </summary>
        public List<ILinkWorkflowDiagramElementDecorator> LinkDecorators
        {
            get
            {
                if(linkDecorators == null)
                {
                    linkDecorators = new List<ILinkWorkflowDiagramElementDecorator>();
                }

                return linkDecorators;
            }
        }
    }
}

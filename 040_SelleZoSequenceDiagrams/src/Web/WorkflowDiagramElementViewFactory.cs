/*
 * Turns diagram elements and links into the views sent to the client. Construction registers every
 * diagram decorator's element decorators once. Each Create call then builds the base view, sets
 * the kind-specific title, type id and order, and runs the registered decorators of that kind.
 * Activity and container views also record in linkMappings which node each activity id stands for.
 * CreateLinkView depends on that map, so links must be created after the element views they
 * connect.
 */
namespace SelleZo.Sequence.Diagrams.Web
{
    using System;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using SelleZo.Sequence.Utility;

    public sealed class WorkflowDiagramElementViewFactory
    {
        /// <summary>
        /// Maps an activity id to the node id that a link end attaches to: an activity maps to
        /// itself, while a container's start and end event activities map to the container element.
        /// </summary>
        private readonly Dictionary<Guid, Guid> linkMappings;
        private readonly IList<WorkflowDiagramDecorator> diagramDecorators;
        private readonly WorkflowDiagramElementDecoratorManager elementDecorators;
        private readonly bool useRuntimeBehavior;

        public WorkflowDiagramElementViewFactory(IEnumerable<WorkflowDiagramDecorator> diagramDecorators)
            : this(diagramDecorators, false)
        {
        }

        public WorkflowDiagramElementViewFactory(IEnumerable<WorkflowDiagramDecorator> diagramDecorators, bool useRuntimeBehavior)
        {
            linkMappings = new Dictionary<Guid, Guid>();

            // A list passed in is kept by reference, so later changes to it show in
            // DiagramDecorators. Only the decorators present now register element decorators.
            this.diagramDecorators = diagramDecorators as IList<WorkflowDiagramDecorator>;

            if(this.diagramDecorators == null)
            {
                this.diagramDecorators = new Collection<WorkflowDiagramDecorator>();
            }

            elementDecorators = new WorkflowDiagramElementDecoratorManager();

            // Registration order sets the order in which element decorators later run on each
            // view.
            foreach(var diagramDecorator in DiagramDecorators)
            {
                diagramDecorator.RegisterElementDecorators(elementDecorators);
            }

            this.useRuntimeBehavior = useRuntimeBehavior;
        }

        public ReadOnlyCollection<WorkflowDiagramDecorator> DiagramDecorators
        {
            get
            {
                // A new read-only wrapper over the live list on each call.
                return new ReadOnlyCollection<WorkflowDiagramDecorator>(diagramDecorators);
            }
        }

        public WorkflowDiagramElementView CreateDiagramElementView(WorkflowDiagramElement element)
        {
            switch(element.Type)
            {
                case WorkflowDiagramElementType.Activity:
                    return CreateActivityDiagramElementView(element);

                case WorkflowDiagramElementType.Comment:
                    return CreateCommentDiagramElementView(element);

                case WorkflowDiagramElementType.Container:
                    return CreateContainerDiagramElementView(element);

                case WorkflowDiagramElementType.Label:
                    return CreateLabelDiagramElementView(element);

                case WorkflowDiagramElementType.Swimlane:
                    return CreateSwimlaneDiagramElementView(element);

            }

            // Unlisted element types yield null, so callers must skip a null view.
            return null;
        }

        /// <summary>
        /// Returns null unless both link ends were mapped by earlier element views and map to
        /// different nodes.
        /// </summary>
        public LinkView CreateLinkView(Link link)
        {
            return this.CreateLinkViewCore(link);
        }

        private WorkflowDiagramElementView CreateDiagramElementViewCore(WorkflowDiagramElement element)
        {
            // Example: style name "task" with a transparent colour gives
            // "task;gradientColor=none;fillColor=none". The test compares ARGB values, so only a
            // colour equal to Transparent's ARGB counts as transparent.
            var view = new WorkflowDiagramElementView()
            {
                Id = element.Id.ToString("D"),
                PointX = element.PointX,
                PointY = element.PointY,
                Width = element.Width,
                Height = element.Height,
                Style = element.StyleName + ";gradientColor=none;fillColor=" + (((element.Color.ToArgb() != Color.Transparent.ToArgb()) ? ColorTranslator.ToHtml(element.Color) : "none")),
                Overlay = element.OverlayName,
                TypeKind = (int)element.Type
            };

            return view;
        }

        private WorkflowDiagramElementView CreateActivityDiagramElementView(WorkflowDiagramElement element)
        {
            // Throws InvalidCastException if an element typed Activity is not an
            // ActivityWorkflowDiagramElement.
            var diagramElement = (ActivityWorkflowDiagramElement)element;
            Activity activity = diagramElement.ActivityRef.Activity;

            // An unresolved activity gets no view and no mapping, so links to it are dropped too.
            if(activity == null)
            {
                return null;
            }

            // The indexer overwrites a repeated activity instead of throwing.
            linkMappings[activity.Id] = activity.Id;

            var view = this.CreateDiagramElementViewCore(element);

            // Replaces the element id with the activity id, matching the self-mapping above so
            // that links resolve to this node.
            view.Id = activity.Id.ToString("D");
            view.TypeId = WfUtil.GetActivityTypeId(activity).ToString("D");
            view.Title = this.useRuntimeBehavior ? activity.Alias : activity.Name;
            view.Order = 5;
            view.ShowDescription = diagramElement.DisplayDescription;
            view.Description = activity.Description;
            
            if(elementDecorators.ActivityDecorators.Count > 0)
            {
                foreach(var elementDecorator in elementDecorators.ActivityDecorators)
                {
                    elementDecorator.Decorate(diagramElement, activity, view);
                }
            }

            return view;
        }

        private WorkflowDiagramElementView CreateCommentDiagramElementView(WorkflowDiagramElement element)
        {
            var diagramElement = (CommentWorkflowDiagramElement)element;
            
            var view = this.CreateDiagramElementViewCore(element);

            view.Title = diagramElement.Text;
            view.TypeId = Constants.CommentType;
            view.Order = 10;

            if(elementDecorators.CommentDecorators.Count > 0)
            {
                foreach(var elementDecorator in elementDecorators.CommentDecorators)
                {
                    elementDecorator.Decorate(diagramElement, view);
                }
            }

            return view;
        }

        private WorkflowDiagramElementView CreateContainerDiagramElementView(WorkflowDiagramElement element)
        {
            var diagramElement = (ContainerWorkflowDiagramElement)element;
            WorkflowDiagramElementView view;

            if(diagramElement.DiagramRef != null)
            {
                if(diagramElement.DiagramRef.Diagram is ContainerWorkflowDiagram containerDiagram)
                {
                   if((containerDiagram.StartEventActivity != null) && (containerDiagram.StartEventActivity.Activity != null))
                    {
                        // Links that end at the inner start or end event are redirected to the
                        // container node. Unlike the indexer used for activities, Add throws
                        // ArgumentException if the id is already mapped.
                        linkMappings.Add(containerDiagram.StartEventActivity.ToId, element.Id);
                    }

                    if((containerDiagram.EndEventActivity != null) && (containerDiagram.EndEventActivity.Activity != null))
                    {
                        linkMappings.Add(containerDiagram.EndEventActivity.ToId, element.Id);
                    }
                }
            }

            view = this.CreateDiagramElementViewCore(element);

            // Runtime views show the alias and design views the name, as for activities.
            view.Title = this.useRuntimeBehavior ? diagramElement.Alias : diagramElement.Name;
            view.TypeId = Constants.ContainerType;
            view.Order = 5;
            view.ShowDescription = diagramElement.DisplayDescription;
            view.Description = diagramElement.Description;

            if(elementDecorators.ContainerDecorators.Count > 0)
            {
                foreach(var elementDecorator in elementDecorators.ContainerDecorators)
                {
                    elementDecorator.Decorate(diagramElement, view);
                }
            }

            return view;
        }

        private WorkflowDiagramElementView CreateLabelDiagramElementView(WorkflowDiagramElement element)
        {
            var diagramElement = (LabelWorkflowDiagramElement)element;

            var view = this.CreateDiagramElementViewCore(element);

            view.Title = diagramElement.Text;
            view.TypeId = Constants.LabelType;
            view.Order = 10;

            if(elementDecorators.LabelDecorators.Count > 0)
            {
                foreach(var elementDecorator in elementDecorators.LabelDecorators)
                {
                    elementDecorator.Decorate(diagramElement, view);
                }
            }

            return view;
        }

        private WorkflowDiagramElementView CreateSwimlaneDiagramElementView(WorkflowDiagramElement element)
        {
            var diagramElement = (SwimlaneWorkflowDiagramElement)element;

            var view = this.CreateDiagramElementViewCore(element);

            view.Title = diagramElement.Text;
            view.TypeId = Constants.SwimlaneType;
            view.Order = 1;

            if(elementDecorators.SwimlaneDecorators.Count > 0)
            {
                foreach(var elementDecorator in elementDecorators.SwimlaneDecorators)
                {
                    elementDecorator.Decorate(diagramElement, view);
                }
            }

            return view;
        }

        private LinkView CreateLinkViewCore(Link link)
        {
            LinkView view = null;
            Guid sourceId, targetId;

            // Example: a link from a container's start event to its end event maps both ends to
            // the container id, so the ids are equal and no view is made.
            if(linkMappings.TryGetValue(link.SourceActivityId, out sourceId) && 
                linkMappings.TryGetValue(link.TargetActivityId, out targetId) && 
                sourceId != targetId)
            {
                // Links with redirect mode Disabled get the dashed "dedge" style. Type 3 is kept
                // for links that are neither branch of an if-else.
                string style = ((link.RedirectMode == WorkflowRedirectMode.Disabled) ? "dedge;stroke-dasharray=10,2" : "edge");
                int type = 3;

                if(link.SourceActivity is SelleZo.Sequence.Activities.IfElseActivity)
                {
                    SelleZo.Sequence.Activities.IfElseActivity ifElse = ((SelleZo.Sequence.Activities.IfElseActivity)link.SourceActivity);

                    // Matches the link id against the branch references: the true branch gets
                    // green and type 1, the else branch red and type 2.
                    if((ifElse.IfTrueLink != null) && (ifElse.IfTrueLink.ToId == link.Id))
                    {
                        style += ";strokeColor=green";
                        type = 1;
                    }
                    else if((ifElse.ElseLink != null) && (ifElse.ElseLink.ToId == link.Id))
                    {
                        style += ";strokeColor=red";
                        type = 2;
                    }
                }

                view = new LinkView()
                {
                    Id = link.Id.ToString("D"),
                    SourceId = sourceId.ToString("D"),
                    TargetId = targetId.ToString("D"),
                    Type = type,
                    Style = style
                };

                if(elementDecorators.LinkDecorators.Count > 0)
                {
                    foreach(var elementDecorator in elementDecorators.LinkDecorators)
                    {
                        elementDecorator.Decorate(link, view);
                    }
                }
            }

            // Null when the link was dropped above.
            return view;
        }
    }
}

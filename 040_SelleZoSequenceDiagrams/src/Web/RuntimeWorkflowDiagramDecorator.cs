/*
 * Marks a workflow diagram with the run state of one workflow instance. The constructor indexes
 * the instance's activity instances by activity id. RegisterElementDecorators adds this object as
 * both activity and container decorator, so the view factory calls the two Decorate methods while
 * it builds views. Each callback looks the element up in the index, reduces it to a Succeeded,
 * Pending or Faulted status and attaches a RuntimeWorkflowDiagramElementDecorator to the view.
 * RegisterScrips supplies the client script that turns that status into an image overlay on the
 * cell.
 */
namespace SelleZo.Sequence.Diagrams.Web
{
    using System;
    using System.Collections.Generic;

    public sealed class RuntimeWorkflowDiagramDecorator : WorkflowDiagramDecorator, IActivityWorkflowDiagramElementDecorator, IContainerWorkflowDiagramElementDecorator
    {
        private readonly WorkflowInstance workflowInstance;
        /// <summary>
        /// Keyed by activity id. When one activity has several instances, only the first one met in
        /// ActivityInstances is kept, because the ContainsKey check skips later ones.
        /// </summary>
        private readonly Dictionary<Guid, ActivityInstance> activityToInstanceMap;

        public RuntimeWorkflowDiagramDecorator(WorkflowInstance workflowInstance)
        {
            this.workflowInstance = workflowInstance;
            this.activityToInstanceMap = new Dictionary<Guid, ActivityInstance>();

            foreach(var activityInstance in workflowInstance.ActivityInstances)
            {
                if(!this.activityToInstanceMap.ContainsKey(activityInstance.Activity.Id))
                {
                    this.activityToInstanceMap.Add(activityInstance.Activity.Id, activityInstance);
                }
            }
        }

        public override void RegisterElementDecorators(WorkflowDiagramElementDecoratorManager elementDecoratorManager)
        {
            elementDecoratorManager.ActivityDecorators.Add(this);
            elementDecoratorManager.ContainerDecorators.Add(this);
        }

        public override void RegisterScrips(IList<string> scripts)
        {
            // The client script reads the numeric Status: 0 draws nothing, and 1, 2 and 3 pick the
            // succeeded, pending and faulted images; pending cells are also collected in
            // pendingCells. A non-zero ActivityInstanceId is appended to the cell id after a "|",
            // and rhombus-shaped cells get the overlay centred instead of right-aligned.
            scripts.Add("\r\n" +
    "<script>      \r\n" +
    " var pendingCells = [];\r\n" +
    "    mxGraph.addCellDecorator({\r\n" +
    "        name: \"Runtime\",\r\n" +
    "        imageUrl: mxAppPath + \"shared resources/images/diagram/status/\",\r\n" +
    "        decorate: function (graph, cell, decorator) {\r\n" +
    "            var self = this, status = decorator.Status, img;\r\n" +
    "            if (status == 0) return;\r\n" +
    "\r\n" +
    "            if (decorator.ActivityInstanceId) {\r\n" +
    "                var id = cell.getId();\r\n" +
    "                cell.setId(id + \"|\" + decorator.ActivityInstanceId);\r\n" +
    "            }\r\n" +
    "            \r\n" +
    "            switch(status){\r\n" +
    "                case 1:\r\n" +
    "                    img = \"Succeeded.png\";\r\n" +
    "                    break;\r\n" +
    "                case 2:\r\n" +
    "                    img = \"Pending.png\";\r\n" +
    "                    pendingCells.push(cell);\r\n" +
    "                    break;\r\n" +
    "                case 3:\r\n" +
    "                    img = \"Faulted.png\";\r\n" +
    "                    break;\r\n" +
    "            }\r\n" +
    "\r\n" +
    "        \r\n" +
    "            overlay = new mxCellOverlay(new mxImage(self.imageUrl + img, 18, 21));\r\n" +
    "            overlay.cursor = \"default\";\r\n" +
    "\r\n" +
    "            var style = graph.getCellStyle(cell);\r\n" +
    "            overlay.offset = new mxPoint(2, 3);\r\n" +
    "            overlay.align = (style[mxConstants.STYLE_SHAPE] == mxConstants.SHAPE_RHOMBUS) ? mxConstants.ALIGN_CENTER : mxConstants.ALIGN_RIGHT;\r\n" +
    "            overlay.verticalAlign = mxConstants.ALIGN_TOP;\r\n" +
    "            overlay.decorator = decorator.name;\r\n" +
    "            graph.addCellOverlay(cell, overlay);\r\n" +
    "\r\n" +
    "            \r\n" +
    "        }\r\n" +
    "    });\r\n" +
    "\r\n" +
    "</script>");
        }

        /// <summary>
        /// A result not yet set (None) or Succeeded counts as succeeded once the status is Completed
        /// or Redirected, and as pending before that; a Faulted result is always faulted.
        /// </summary>
        private RuntimeWorkflowDiagramElementStatus GetActivityInstanceStatus(ActivityInstance activityInstance)
        {
            switch(activityInstance.Result)
            {
                case ActivityInstanceResult.None:
                case ActivityInstanceResult.Succeeded:
                    return ((activityInstance.Status == ActivityInstanceStatus.Completed) || (activityInstance.Status == ActivityInstanceStatus.Redirected)) ? RuntimeWorkflowDiagramElementStatus.Succeeded : RuntimeWorkflowDiagramElementStatus.Pending;

                case ActivityInstanceResult.Faulted:
                    return RuntimeWorkflowDiagramElementStatus.Faulted;

                // Any other result value yields None, for which the client script draws no
                // overlay.
                default:
                    return RuntimeWorkflowDiagramElementStatus.None;
            }
        }

        /// <summary>
        /// Walks the container's elements in order, recursing into nested container diagrams, and
        /// overwrites status with each element it can resolve. The result is therefore the status
        /// of the last resolved element, unless a Faulted one stops the walk early. Elements with
        /// no recorded instance leave status alone, but a nested container diagram overwrites it,
        /// even with None. Example: succeeded A, pending B, unrecorded C give Pending; faulted A,
        /// pending B give Faulted.
        /// </summary>
        private RuntimeWorkflowDiagramElementStatus GetActivityInstanceStatus(ContainerWorkflowDiagram diagram)
        {
            var status = RuntimeWorkflowDiagramElementStatus.None;

            foreach(var element in diagram.Elements)
            {
                if(element is ActivityWorkflowDiagramElement activityElement)
                {
                    ActivityInstance activityInstance;

                    if(activityToInstanceMap.TryGetValue(activityElement.ActivityRef.ToId, out activityInstance))
                    {
                        status = GetActivityInstanceStatus(activityInstance);
                    }
                }
                else if(element is ContainerWorkflowDiagramElement containerElement)
                {
                    if(containerElement.DiagramRef.Diagram is ContainerWorkflowDiagram containerDiagram)
                    {
                        status = GetActivityInstanceStatus(containerDiagram);
                    }
                }

                if(status == RuntimeWorkflowDiagramElementStatus.Faulted)
                {
                    break;
                }
            }

            return status;
        }

        void IActivityWorkflowDiagramElementDecorator.Decorate(ActivityWorkflowDiagramElement element, Activity activity, WorkflowDiagramElementView view)
        {
            ActivityInstance activityInstance;

            // Activities with no recorded instance get no runtime decorator, but the disabled
            // check below still runs for them.
            if(activityToInstanceMap.TryGetValue(activity.Id, out activityInstance))
            {
                var decorator = new RuntimeWorkflowDiagramElementDecorator()
                {
                    ActivityInstanceId = activityInstance.Id,
                    Status = GetActivityInstanceStatus(activityInstance)
                };

                view.Decorators.Add(decorator);
            }

            if(!activity.Enabled)
            {
                // Appended to the style string built by the view factory, so a disabled activity
                // is drawn dashed whether or not it ran.
                view.Style += ";dashed=1;";
            }
        }

        void IContainerWorkflowDiagramElementDecorator.Decorate(ContainerWorkflowDiagramElement element, WorkflowDiagramElementView view)
        {
            var diagram = element.DiagramRef.Diagram as ContainerWorkflowDiagram;

            if(diagram == null)
            {
                return;
            }

            ActivityInstance startEventActivityInstance;
            ActivityInstance endEventActivityInstance;
            
            // Either out value stays null when that event activity has no recorded instance.
            activityToInstanceMap.TryGetValue(diagram.StartEventActivity.ToId, out startEventActivityInstance);
            activityToInstanceMap.TryGetValue(diagram.EndEventActivity.ToId, out endEventActivityInstance);

            var status = GetActivityInstanceStatus(diagram);

            // Nothing inside the container ran and neither event was recorded, so the container
            // gets no decorator at all.
            if((status == RuntimeWorkflowDiagramElementStatus.None) && (startEventActivityInstance == null) && (endEventActivityInstance == null))
            {
                return;
            }

            // A fault anywhere inside wins. Otherwise a recorded end event decides the status, and
            // a start event alone means Pending; with neither, the aggregated status stays.
            // Example: inner status Succeeded with the start recorded but no end gives Pending.
            if(status != RuntimeWorkflowDiagramElementStatus.Faulted)
            {
                if(endEventActivityInstance != null)
                {
                    status = GetActivityInstanceStatus(endEventActivityInstance);
                }
                else if(startEventActivityInstance != null)
                {
                    status = RuntimeWorkflowDiagramElementStatus.Pending;
                }
            }
            
            // ActivityInstanceId stays 0, which the client script treats as false, so the
            // container cell keeps its plain id.
            var decorator = new RuntimeWorkflowDiagramElementDecorator()
            {
                Status = status
            };

            view.Decorators.Add(decorator);
        }
    }
}

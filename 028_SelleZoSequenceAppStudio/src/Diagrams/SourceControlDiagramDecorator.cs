/*
 * Adds a source control marker to each activity shape of a workflow diagram. The constructor takes
 * a snapshot of all element statuses from the source control service, along with the current
 * user's id. Decorate then maps each activity to a SourceControlStatus through GetStatus and
 * attaches an ElementDecorator, which is written to JSON as its name and the status as a number.
 * The script from RegisterScrips picks an icon in the browser from that number, so the enum values
 * and the script's case labels must stay in step.
 */
namespace SelleZo.Sequence.AppStudio.Diagrams
{
    using System.Collections.Generic;
    using SelleZo.Sequence.Diagrams;
    using SelleZo.Sequence.Diagrams.Web;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.SourceControl;
    using SelleZo.Sequence.Web.Json;

    /// <summary>
    /// The diagram wrapper page's decorator when the user's options ask for source control
    /// markers: marks each activity shape with the element's source control status, checked out by the
    /// signed-in user or locked by another, as the designer's own diagram control does.
    /// </summary>
    internal sealed class SourceControlDiagramDecorator : WorkflowDiagramDecorator, IActivityWorkflowDiagramElementDecorator
    {
        private readonly IDictionary<WorkflowElement, WorkflowElementSourceControlStatus> statuses;
        private readonly int userId;

        public SourceControlDiagramDecorator(Workflow workflow, IWorkflowEngine engine)
        {
            // Without a source control service, statuses stays null and every activity reports
            // Unknown.
            var service = engine.GetService<ISourceControlService>();
            if (service != null)
            {
                this.statuses = service.GetWorkflowElementsStatus(workflow);
            }

            var user = engine.GetCurrentUser();
            // With no signed-in user, the id compared against CheckedOutByUserId is 0.
            this.userId = user == null ? 0 : user.UserId;
        }

        public override void RegisterElementDecorators(WorkflowDiagramElementDecoratorManager elementDecoratorManager)
        {
            // Registering itself makes the manager call Decorate for each activity element.
            elementDecoratorManager.ActivityDecorators.Add(this);
        }

        /// <summary>
        /// The browser decorator reads Status with the values of SourceControlStatus: 2 checked out by the
        /// current user, 3 locked by another; other values draw nothing.
        /// </summary>
        public override void RegisterScrips(IList<string> scripts)
        {
            // The script draws a 16 by 16 icon at the top left of the shape. The decorator name
            // "SourceControl" must match ElementDecorator.Name, and the case numbers must match
            // the enum values written by ElementDecorator.
            scripts.Add("\r\n" +
    "<script>\r\n" +
    "    mxGraph.addCellDecorator({\r\n" +
    "        name: \"SourceControl\",\r\n" +
    "        imageUrl: mxAppPath + \"shared resources/images/diagram/sourcecontrol/\",\r\n" +
    "        decorate: function (graph, cell, decorator) {\r\n" +
    "            var img;\r\n" +
    "            switch(decorator.Status){\r\n" +
    "                case 2: img = \"checkedOutByCurrent.png\"; break;\r\n" +
    "                case 3: img = \"checkedOutByOther.png\"; break;\r\n" +
    "                default: return;\r\n" +
    "            }\r\n" +
    "            var overlay = new mxCellOverlay(new mxImage(this.imageUrl + img, 16, 16));\r\n" +
    "            overlay.cursor = \"default\";\r\n" +
    "            overlay.align = mxConstants.ALIGN_LEFT;\r\n" +
    "            overlay.verticalAlign = mxConstants.ALIGN_TOP;\r\n" +
    "            overlay.decorator = decorator.name;\r\n" +
    "            graph.addCellOverlay(cell, overlay);\r\n" +
    "        }\r\n" +
    "    });\r\n" +
    "</script>");
        }

        void IActivityWorkflowDiagramElementDecorator.Decorate(ActivityWorkflowDiagramElement element, Activity activity, WorkflowDiagramElementView view)
        {
            // Status is computed per activity from the snapshot taken in the constructor, so
            // changes made after construction are not shown.
            view.Decorators.Add(new ElementDecorator { Status = this.GetStatus(activity) });
        }

        internal SourceControlStatus GetStatus(WorkflowElement element)
        {
            WorkflowElementSourceControlStatus status;
            // A missing service, an element absent from the snapshot, or a null entry all give
            // Unknown.
            if (this.statuses == null || !this.statuses.TryGetValue(element, out status) || status == null)
            {
                return SourceControlStatus.Unknown;
            }

            if (!status.IsCheckedOut)
            {
                return SourceControlStatus.CheckedIn;
            }

            // For example, with userId 7, an element checked out by user 7 gives CheckedOut, and
            // one checked out by user 12 gives Locked.
            return status.CheckedOutByUserId == this.userId ? SourceControlStatus.CheckedOut : SourceControlStatus.Locked;
        }

        private sealed class ElementDecorator : IWorkflowDiagramElementDecorator, ICustomJsonTextWriter
        {
            /// <summary>
            /// The schema lists Name and then Status, the same members that Write emits.
            /// </summary>
            private static readonly JsonTypeInfo typeInfo = new JsonTypeInfo()
            {
                TypeKind = JsonTypeKind.Array,
                Type = typeof(ElementDecorator),
                Members = { "Name", "Status" }
            };

            public string Name
            {
                get { return "SourceControl"; }
            }

            public SourceControlStatus Status { get; set; }

            void ICustomJsonTextWriter.Write(JsonTextWriter writer)
            {
                writer.WriteProperty("Name", Name);
                // Written as the enum's integer value, which the browser script switches on.
                writer.WriteProperty("Status", (int)Status);
            }

            JsonTypeInfo ICustomJsonTextWriter.GetSchema()
            {
                return typeInfo;
            }
        }
    }
}

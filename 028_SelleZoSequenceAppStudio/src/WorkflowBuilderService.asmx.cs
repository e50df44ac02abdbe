/*
 * Serves the browser workflow designer as a session-enabled script web service that edits a stored
 * workflow and its diagrams. Most web methods follow the same sequence: load the workflow through
 * the design service, check design-time permissions, open an edit context on the workflow, one
 * diagram or one element, change the edit copy's activities, links and diagram elements, and then
 * call SubmitChanges once. Results go back to script as proxy objects, and failures are often
 * returned as RequestFailed proxies rather than thrown. Copy, cut and paste share a single
 * selection stored in session state under CopyContextSessionKey, so CopyWorkflowElements must run
 * before GetPasteWorkflowElementsStatus or PasteWorkflowElements can find anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.Script.Services;
using System.Web.Services;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.AppStudio.Proxies;
using SelleZo.Sequence.AppStudio.Templating;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Diagrams.Templating;
using SelleZo.Sequence.Forms.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;
using IFormActivity = SelleZo.Sequence.Forms.Activities.IFormActivity;
using FormActivity = SelleZo.Sequence.Forms.Activities.FormActivity;

namespace SelleZo.Sequence.AppStudio
{
    /// <summary>
    /// ScriptService lets client script call the web methods, and the GenerateScriptType attributes
    /// make the two proxy types available to that script under the given type ids.
    /// </summary>
    [WebService(Namespace = "http://workflow-designer.example/sequence/2011/05/workflow/design")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ScriptService]
    [GenerateScriptType(typeof(ActivityWorkflowDiagramElementProxy), ScriptTypeId = "DiagramActivityElement")]
    [GenerateScriptType(typeof(SelectedWorkflowDiagramElementProxy), ScriptTypeId = "SelectedWorkflowDiagramElement")]
    public class WorkflowBuilderService : WebService
    {
        #region Private Properties

        /// <summary>
        /// Session key for the one copy or cut selection per session. It is written by
        /// CopyWorkflowElements, read by PasteWorkflowElements and GetPasteWorkflowElementsStatus,
        /// and cleared by ClearCopyContext or by a failed copy. Being internal, it can also be read
        /// elsewhere in the assembly.
        /// </summary>
        internal const string CopyContextSessionKey = "AppStudio.Diagram.CopyContext";

        /// <summary>
        /// Fetched from the runtime engine on every access rather than cached in a field.
        /// </summary>
        private static IWorkflowDesignService DesignService => WorkflowRuntime.Engine.GetService<IWorkflowDesignService>();

        #endregion Private Properties

        #region Public Web Methods

        /// <summary>
        /// Creates one diagram element on the given diagram for a toolbox tool and returns its
        /// proxy. The result is null when toolId is the empty GUID text or names a toolbox item of
        /// a type not handled below. Any exception thrown during creation is returned as a
        /// RequestFailed proxy.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public WorkflowDiagramElementProxy InvokeToolboxItem(Guid workflowId, Guid diagramId, string toolId, DiagramElementGeometry geometry)
        {
            // This check runs outside the try block, so anything it throws reaches the caller
            // instead of being turned into a failed proxy.
            VerifyDesignTimePermissions(workflowId, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);

            WorkflowDiagramElementProxy proxy = null;

            try
            {
                // These are ordinal string comparisons, so the fixed ids below match only in
                // exactly this text form; any other spelling falls through to the toolbox lookup.
                if (toolId != Guid.Empty.ToString())
                {
                    // Fixed tool ids go straight to the non-template creators, each of which
                    // passes a null template builder.
                    if (toolId == "00000000-0000-0000-0000-000000000301")
                    {
                        proxy = CreateDiagramSwimlaneElement(workflowId, diagramId, geometry);
                    }
                    else if (toolId == "00000000-0000-0000-0000-000000000101")
                    {
                        proxy = CreateCommentWorkflowDiagramElement(workflowId, diagramId, geometry);
                    }
                    else if (toolId == "00000000-0000-0000-0000-000000000501")
                    {
                        proxy = CreateLabelWorkflowDiagramElement(workflowId, diagramId, geometry);
                    }
                    else if (toolId == "00000000-0000-0000-0000-000000000601")
                    {
                        proxy = CreateContainerWorkflowDiagramElement(workflowId, diagramId, geometry);
                    }
                    else
                    {
                        // Other ids are looked up in the registered toolbox. Template items become
                        // swimlane, label, comment or container elements; activity and snippet
                        // items become activities with a diagram element.
                        var toolboxItem = GetToolboxService().GetToolboxItem(toolId);

                        if (toolboxItem is DiagramElementTemplateToolboxItem)
                        {
                            proxy = CreateDiagramElementByTemplate(workflowId, diagramId, toolId, geometry);
                        }
                        else if (toolboxItem is ActivityToolboxItem || toolboxItem is ActivitySnippetToolboxItem)
                        {
                            proxy = CreateActivityWorkflowDiagramElement(workflowId, diagramId, toolId, geometry);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the client. Callers such as
                // CreateConnectedWorkflowElement test for this proxy type to detect failure.
                proxy = new RequestFailedWorkflowDiagramElementProxy(ex.Message);
            }

            return proxy;
        }

        /// <summary>
        /// Drops a new element and links the existing source element to it in two separate edit
        /// contexts. Permission checks happen inside InvokeToolboxItem. If that call returns null,
        /// for example for an unhandled tool, reading its Id throws, and the catch turns that into
        /// a RequestFailed result.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public MultipleWorkflowDiagramElementsProxy CreateConnectedWorkflowElement(Guid workflowId, Guid diagramId, string toolId, Guid sourceElementId, DiagramElementGeometry geometry)
        {
            MultipleWorkflowDiagramElementsProxy result = null;

            try
            {
                WorkflowDiagramElementProxy diagramElementProxy = InvokeToolboxItem(workflowId, diagramId, toolId, geometry);

                if (diagramElementProxy is RequestFailedWorkflowDiagramElementProxy)
                {
                    result = new RequestFailedMultipleWorkflowDiagramElementsProxy(((RequestFailedWorkflowDiagramElementProxy)diagramElementProxy).Message);
                }
                else
                {
                    // The array has exactly two entries, so at most one link is made, source to
                    // new element. If that pair is already linked, the returned link array is
                    // empty.
                    var links = this.QuickBindWorkflowElements(workflowId, diagramId, new Guid[] { sourceElementId, new Guid(diagramElementProxy.Id) }, string.Empty);
                    result = new MultipleWorkflowDiagramElementsProxy(new WorkflowDiagramElementProxy[] { diagramElementProxy }, links, diagramId);
                }
            }
            catch (Exception ex)
            {
                result = new RequestFailedMultipleWorkflowDiagramElementsProxy(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Deletes a mixed selection of links and diagram elements within one workflow edit
        /// context. SubmitChanges is reached only if every selected entry is processed without
        /// throwing. If one entry is a protected start or container activity, the exception leaves
        /// the method before anything is submitted.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void DeleteWorkflowDiagramElements(Guid workflowId, Guid diagramId, SelectedWorkflowDiagramElementProxy[] selectedWorkflowDiagramElements)
        {
            var workflow = this.GetWorkflow(workflowId);

            VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);

            // An empty selection never opens an edit context.
            if (selectedWorkflowDiagramElements.Length > 0)
            {
                using (WorkflowEditContext context = DesignService.RequestEditContext(workflow))
                {
                    // All removals below act on the edit context's copy, not on the workflow
                    // loaded above.
                    Workflow editWorkflow = (Workflow)context.RootWorkflowElement;

                    foreach (SelectedWorkflowDiagramElementProxy seldiaelem in selectedWorkflowDiagramElements)
                    {
                        // For links, the Link itself is removed from the workflow's Links
                        // collection, looked up by the selected id. An id that no longer resolves
                        // is ignored.
                        if (seldiaelem.IsLink)
                        {
                            var link = editWorkflow.GetLink(seldiaelem.Id);

                            if (link != null)
                            {
                                editWorkflow.Links.Remove(link); //Delete LinkWorkflowDiagramElement
                            }
                        }
                        else
                        {
                            // Non-link entries are dispatched on the Type reported by the client
                            // proxy. Types not listed fall to default and are skipped.
                            switch (seldiaelem.Type)
                            {
                                case WorkflowDiagramElementType.Activity:

                                    var activity = editWorkflow.GetActivity(seldiaelem.Id);

                                    // An activity id that no longer resolves is skipped, so the
                                    // rest of the batch still runs.
                                    if (activity == null)
                                    {
                                        continue;
                                    }

                                    // Start events and the start and end activities that every
                                    // container creates for itself cannot be removed one by one.
                                    // Container activities go away only through DeleteContainer.
                                    if (activity is StartEventActivity)
                                    {
                                        throw new InvalidOperationException("Start activities cannot be deleted.");
                                    }
                                    else if (activity is StartContainerActivity)
                                    {
                                        throw new InvalidOperationException("StartContainer activities cannot be deleted.");
                                    }
                                    else if (activity is EndContainerActivity)
                                    {
                                        throw new InvalidOperationException("EndContainer activities cannot be deleted.");
                                    }

                                    // The diagram element is removed from its own Diagram, which
                                    // may be a container diagram rather than diagramId. After
                                    // that, the activity is removed from the workflow.
                                    ActivityWorkflowDiagramElement activityElement = editWorkflow.DiagramManager.LookupDiagramElementByActivity(activity.Id);
                                    activityElement.Diagram.Elements.Remove(activityElement); //Delete ActivityWorkflowDiagramElement

                                    editWorkflow.Activities.Remove(activity); //Delete Activity

                                    break;

                                // Comments, labels and swimlanes are searched only in the diagram
                                // identified by diagramId. If the id is not found there, nothing
                                // is removed.
                                case WorkflowDiagramElementType.Comment:
                                    DeleteElementInternal<CommentWorkflowDiagramElement>(editWorkflow, diagramId, seldiaelem.Id);
                                    break;

                                case WorkflowDiagramElementType.Container:
                                    //Delete Container, ContainerWorkflowDiagram, ContainerWorkflowDiagramElement (Note that the container could have sub-containers)
                                    DeleteContainer(editWorkflow, diagramId, seldiaelem.Id);
                                    break;

                                case WorkflowDiagramElementType.Label:
                                    DeleteElementInternal<LabelWorkflowDiagramElement>(editWorkflow, diagramId, seldiaelem.Id);
                                    break;

                                case WorkflowDiagramElementType.Swimlane:
                                    DeleteElementInternal<SwimlaneWorkflowDiagramElement>(editWorkflow, diagramId, seldiaelem.Id);
                                    break;

                                default:
                                    continue;
                            }
                        }
                    }

                    // A single commit for the whole selection.
                    context.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// Deletes a single element chosen by id. The id is first tried as an activity id on the
        /// loaded workflow; otherwise it is looked up as a diagram element.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void DeleteElement(Guid workflowId, Guid diagramId, Guid elementId)
        {
            var workflow = this.GetWorkflow(workflowId);

            VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);

            var activity = workflow.GetActivity(elementId);

            if (activity != null)
            {
                using (WorkflowEditContext context = DesignService.RequestEditContext(workflow))
                {
                    Workflow editWorkflow = (Workflow)context.RootWorkflowElement;
                    // The activity is fetched again from the edit copy because removals must act
                    // on the context's objects, not on the loaded workflow.
                    activity = editWorkflow.GetActivity(elementId);

                    // The activity's diagram element is removed from whichever diagram holds it,
                    // and then the activity itself is removed.
                    ActivityWorkflowDiagramElement activityElement = editWorkflow.DiagramManager.LookupDiagramElementByActivity(elementId);
                    activityElement.Diagram.Elements.Remove(activityElement);

                    editWorkflow.Activities.Remove(activity);

                    context.SubmitChanges();
                }
            }
            else
            {
                // Non-activity ids are searched for in workflow.Diagram. The element type found
                // there selects which DeleteElementInternal variant then runs against diagramId.
                WorkflowDiagramElement element = workflow.Diagram.Elements.FirstOrDefault(e => e.Id == elementId);

                if (element != null)
                {
                    using (WorkflowEditContext context = DesignService.RequestEditContext(workflow))
                    {
                        Workflow editWorkflow = (Workflow)context.RootWorkflowElement;

                        switch (element.Type)
                        {
                            case WorkflowDiagramElementType.Comment:
                                DeleteElementInternal<CommentWorkflowDiagramElement>(editWorkflow, diagramId, elementId);
                                break;

                            case WorkflowDiagramElementType.Swimlane:
                                DeleteElementInternal<SwimlaneWorkflowDiagramElement>(editWorkflow, diagramId, elementId);
                                break;

                            case WorkflowDiagramElementType.Label:
                                DeleteElementInternal<LabelWorkflowDiagramElement>(editWorkflow, diagramId, elementId);
                                break;

                            // Only the link's diagram element is removed here. The Link entry in
                            // the workflow's Links collection stays in place.
                            case WorkflowDiagramElementType.Link:
                                DeleteElementInternal<LinkWorkflowDiagramElement>(editWorkflow, diagramId, elementId);
                                break;

                            case WorkflowDiagramElementType.Container:
                                //Delete Container, ContainerWorkflowDiagram, ContainerWorkflowDiagramElement (Note that the container could have sub-containers)
                                DeleteContainer(editWorkflow, diagramId, elementId);
                                break;
                        }

                        // Reached only for a found, non-activity element. Element types with no
                        // case still open and submit an edit context with no changes.
                        context.SubmitChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the id of the workflow referenced by a sub-workflow activity. It returns
        /// Guid.Empty when the element is not a SubWorkflowActivity or when its reference or
        /// referenced workflow is missing.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public Guid GetWorkflowIdFrom(Guid workflowId, Guid diagramId, Guid elementId)
        {
            var workflow = this.GetWorkflow(workflowId);

            VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.View);

            var subWorkflowActivity = workflow.GetActivity(elementId) as SubWorkflowActivity;

            if (subWorkflowActivity != null && subWorkflowActivity.SubWorkflowRef != null && subWorkflowActivity.SubWorkflowRef.Workflow != null)
                return subWorkflowActivity.SubWorkflowRef.Workflow.Id;

            return Guid.Empty;
        }

        // Delete a container and all child containers/activities of the container.
        // Steps:
        // - Find the container in a specific diagram
        // - Use recursion to call this method until a terminating child container exists (containers inside a container, etc.)
        // - Remove ActivityWorkflowDiagramElements from the child container ContainerWorkflowDiagram
        //          Note that we iterate from the child-most container element.
        // - Remove ContainerWorkflowDiagram and ContainerWorkflowDiagramElement from the child container.
        // - Delete child container and activities in it
        //          Note: Each activity element (Start, End, etc.)within a container, along with any workflows references
        //          must be destroyed. Otherwise an error states that one of more workflows reference the activity.
        // - Remove child ContainerWorkflowDiagram from its parent
        //
        private void DeleteContainer(Workflow editWorkflow, Guid diagramId, Guid elementId)
        {
            // The container element is looked up only in the given diagram. SingleOrDefault throws
            // if two container elements there share the id.
            var diagram = editWorkflow.GetChildDiagram(diagramId);

            ContainerWorkflowDiagramElement containerElement = diagram.Elements.OfType<ContainerWorkflowDiagramElement>().SingleOrDefault(el => el.Id == elementId);
            
            // A container with no resolvable diagram is left untouched, element included.
            if (containerElement != null && containerElement.DiagramRef != null && containerElement.DiagramRef.Diagram != null)
            {
                WorkflowDiagram containerDiagram = containerElement.DiagramRef.Diagram;

                // The child list is copied first because each recursive call removes its child
                // element from containerDiagram.Elements, which would otherwise change the
                // sequence being walked.
                IList<ContainerWorkflowDiagramElement> chList = containerDiagram.Elements.OfType<ContainerWorkflowDiagramElement>().ToList();

                for (int i = 0; i < chList.Count; i++)
                {
                    if (chList[i].DiagramRef != null && chList[i].DiagramRef.Diagram != null)
                    {
                        // The child is looked up in this container's own diagram, so each level of
                        // nesting passes its own diagram id down. The innermost containers are
                        // removed before their parents.
                        DeleteContainer(editWorkflow, containerDiagram.Id, chList[i].Id);
                    }
                }
                
                //remove elements
                foreach (var containerActivityDiagramElem in containerDiagram.Elements.OfType<ActivityWorkflowDiagramElement>().ToList())
                {
                    //Remove Activity and ActivityWorkflowDiagramElement from workflow elements.
                    containerDiagram.Elements.Remove(containerActivityDiagramElem);

                    //Note that when the diagram element is created by clicking and pasting from the toolbox
                    //Then the activity reference is by default GUID.Empty.
                    //If the workflow was created by hand in XML including the existance of start and end events, then the value will be one of those activities.
                    //The problem is if GUID.Empty is passed into editWorkflow.GetActivity method, it
                    //will cause a workflow compilation error. This is the reason for the verification steps below first.
                    if (containerActivityDiagramElem.ActivityRef != null && containerActivityDiagramElem.ActivityRef.ToId != Guid.Empty)
                    {
                        // The activity is removed only if it still resolves in the edit workflow.
                        var act = editWorkflow.GetActivity(containerActivityDiagramElem.ActivityRef.ToId);

                        if (act != null)
                        {
                            editWorkflow.Activities.Remove(act);
                        }
                    }
                }
                
                // Clears whatever is left in the container diagram once the activity elements are
                // gone, such as link, comment or label elements.
                containerDiagram.Elements.Clear();
                diagram.Elements.Remove(containerElement);
                
                // Finally, the container element leaves its parent diagram and the container
                // diagram leaves the workflow.
                editWorkflow.Diagrams.Remove(containerDiagram);
            }
        }

        /// <summary>
        /// Sets the position and size of one element. Unlike FixDiagramElementGeometry, it always
        /// writes width and height, whatever the element type. If elementId is an activity id, the
        /// activity's diagram element is used; otherwise the element is found by id in the diagram
        /// indexed by diagramId.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void ResizeElement(Guid workflowId, Guid diagramId, Guid elementId, int width, int height, int pointX, int pointY)
        {
            var workflow = this.GetWorkflow(workflowId);

            VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);

            var activity = workflow.GetActivity(elementId);
            var diagram = workflow.GetChildDiagram(diagramId);

            WorkflowDiagramElement element;
            if (activity != null)
            {
                element = workflow.DiagramManager.LookupDiagramElementByActivity(activity);
            }
            else
            {
                element = workflow.Diagrams[diagramId].Elements[elementId];
            }

            // The edit context is requested for the single element, so its root is the editable
            // copy of that element, not the workflow.
            using (WorkflowEditContext context = DesignService.RequestEditContext(element))
            {
                element = (WorkflowDiagramElement)context.RootWorkflowElement;
                element.PointX = pointX;
                element.PointY = pointY;
                element.Width = width;
                element.Height = height;

                context.SubmitChanges();
            }
        }

        /// <summary>
        /// elements is a comma-separated list of GUIDs. Consecutive pairs are linked: "A,B,C"
        /// yields A→B and B→C, and a single id yields no links. Malformed text makes the Guid
        /// constructor throw before any edit context is opened.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public LinkWorkflowDiagramElementProxy[] QuickBindWorkflowElements(Guid workflowId, Guid diagramId, string elements, string style)
        {
            VerifyDesignTimePermissions(workflowId, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);

            Guid[] elementIds = elements.Split(',').Select(e => new Guid(e)).ToArray();

            return this.QuickBindWorkflowElements(workflowId, diagramId, elementIds, style);
        }

        /// <summary>
        /// Moves an existing link, identified by id, onto new endpoints given as a comma-separated
        /// chain. It keeps the link, updates it, or removes it depending on whether another link
        /// already joins the same pair. Only the first entry of the pipe-separated
        /// previousElementsIds is used, as the link's former source.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public LinkWorkflowDiagramElementProxy[] ReconnectWorkflowElements(Guid workflowId, Guid diagramId, string elementIds, Guid id, string style, string previousElementsIds)
        {
            var workflow = this.GetWorkflow(workflowId);

            VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);
            List<LinkWorkflowDiagramElementProxy> links = new List<LinkWorkflowDiagramElementProxy>();
            using (WorkflowEditContext context = DesignService.RequestEditContext(workflow))
            {
                Guid[] newElementIds = elementIds.Split(',').Select(e => new Guid(e)).ToArray();
                Guid[] previousElements = previousElementsIds.Split('|').Select(e => new Guid(e)).ToArray();

                Workflow editWorkflow = (Workflow)context.RootWorkflowElement;
                WorkflowDiagram diag = editWorkflow.GetChildDiagram(diagramId);

                // Each consecutive pair is handled like QuickBind. For example, reconnecting link
                // L from X→Y to X→Z, with no X→Z link present, rewrites L's endpoints to X and Z.
                // If a different link M already joins X→Z, L is removed instead.
                for (int i = 0; i < newElementIds.Length - 1; i++)
                {
                    var sourceId = newElementIds[i];
                    var targetId = newElementIds[i + 1];
                    var originalSourceId = newElementIds[i];
                    var originalTargetId = newElementIds[i + 1];
                    Guid previousElementId = previousElements[0];

                    //Quick bind diag elements
                    var sourceElement = diag.GetWorkflowDiagramElement(sourceId);
                    var targetElement = diag.GetWorkflowDiagramElement(targetId);

                    // Container elements are replaced by their inner end activity as a source and
                    // start activity as a target, so links attach to real activities.
                    originalSourceId = GetSourceActivityIdIfContainer(sourceId, sourceElement);
                    originalTargetId = GetTargetActivityIdIfContainer(targetId, targetElement);
                    // The link id is resolved on the loaded workflow and then matched by Id within
                    // the edit copy. An unknown id leaves link null, which leads to the else
                    // branch.
                    Link link = editWorkflow.Links.FirstOrDefault(l => l.Id == workflow.GetLink(id)?.Id);

                    // This query is deferred and runs again on each FirstOrDefault, Count or Any
                    // call. It therefore reflects the current links of the edit copy at each call.
                    var isReconnectionBetweenSameElements = editWorkflow.Links.Where(l => l.SourceActivityId == originalSourceId
                                                                        && l.TargetActivityId == originalTargetId);

                    // Check if source and target are the same as existing link source and target
                    if (link != null
                         && (link.Id == isReconnectionBetweenSameElements.FirstOrDefault()?.Id
                         || isReconnectionBetweenSameElements.Count() == 0))
                    {
                        bool clear = false;
                        // Endpoints change only when no link joins the mapped pair yet. If the
                        // only match is this link, it is already in place.
                        if (!isReconnectionBetweenSameElements.Any())
                        {
                            link.SourceActivityId = originalSourceId;
                            link.TargetActivityId = originalTargetId;
                        }

                        LinkWorkflowDiagramElement linkDiagElement = editWorkflow.DiagramManager.LookupDiagramElementByLink(link);

                        // If the previous source was an IfElse activity and this link was its true
                        // or else branch, a move to a different source clears that branch
                        // reference. The clear flag then tells the client the branch was detached.
                        IfElseActivity ifElse = editWorkflow.GetActivity(previousElementId) as IfElseActivity;
                        if (ifElse != null)
                        {
                            if (originalSourceId != previousElementId && ifElse.IfTrueLink != null && ifElse.IfTrueLink.ToId == link.Id)
                            {
                                ifElse.IfTrueLink = null;
                                clear = true;
                            }

                            if (originalSourceId != previousElementId && ifElse.ElseLink != null && ifElse.ElseLink.ToId == link.Id)
                            {
                                ifElse.ElseLink = null;
                                clear = true;
                            }
                        }

                        // Update link
                        if (linkDiagElement != null)
                        {
                            // An existing diagram element gets new style values. With no element,
                            // one is created and added only if the style parses into at least two
                            // parts.
                            linkDiagElement = this.CreateUpdateLinkWorkflowDiagramElement(link, style, linkDiagElement);
                        }
                        else
                        {
                            linkDiagElement = this.CreateUpdateLinkWorkflowDiagramElement(link, style);
                            if (linkDiagElement != null)
                            {
                                diag.Elements.AddLinkDiagramElement(linkDiagElement);
                            }
                        }

                        // The proxy carries the diagram element ids the client sent, not the
                        // container-mapped activity ids, so the client can find its shapes.
                        LinkWorkflowDiagramElementProxy linkProxy = new LinkWorkflowDiagramElementProxy(sourceId.ToString(), targetId.ToString(), link.Id.ToString(), LinkType.Normal, linkDiagElement, clear);

                        links.Add(linkProxy);
                    }
                    else
                    {
                        // Delete link
                        editWorkflow.Links.Remove(link);
                    }

                }

                // All pairs are committed together in one SubmitChanges call.
                context.SubmitChanges();
            }


            return links.ToArray();
        }

        [WebMethod(EnableSession = true)]
        public void DeleteEdge(Guid workflowId, Guid diagramId, Guid edgeId)
        {
            var link = this.GetWorkflow(workflowId).GetLink(edgeId);
        }

        [WebMethod(EnableSession = true)]
        public void RefreshWorkflow(Guid workflowId)
        {
            // If the id is unknown, whatever GetWorkflow returned is passed on to the design
            // service unchanged.
            var workflow = this.GetWorkflow(workflowId);
            DesignService.RefreshWorkflow(workflow);
        }

        /// <summary>
        /// Returns true only when the activity implements IFormActivity and its template has at
        /// least one view. It returns false for a missing workflow or activity.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public bool ExistForm(Guid WorflowId, Guid ActivityId)
        {
            var workflow = this.GetWorkflow(WorflowId);

            VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.View);

            if (workflow == null)
                return false;
            var activity = workflow.GetActivity(ActivityId);
            var formActivity = activity as IFormActivity;
            if(activity == null || formActivity == null)
                return false;

            return formActivity.Template.Views.Count != 0;
        }
        
        #endregion Public Web Methods

        /// <summary>
        /// Pastes the session selection onto a diagram at the given point. It needs View on the
        /// source workflow and Edit plus View on the target. With no selection it returns null.
        /// Merging is delegated to WorkflowDiagramUpdateManager, and the session selection is left
        /// in place afterwards.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public MultipleWorkflowDiagramElementsProxy PasteWorkflowElements(Guid workflowId, Guid diagramId, int pointX, int pointY, bool copyForm)
        {
            MultipleWorkflowDiagramElementsProxy result = null;
            var selection = this.Session[CopyContextSessionKey] as WorkflowDiagramElementsSelection;

            if (selection != null)
            {
                VerifyDesignTimePermissions(selection.WorkflowId, WorkflowDesignTimeAuthorizedActions.View);
                VerifyDesignTimePermissions(workflowId, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);

                // A cut may be pasted only into its own workflow. Pasting a cut into the same
                // diagram is reported as not allowed by GetPasteWorkflowElementsStatus.
                if (selection.IsCut && selection.WorkflowId != workflowId)
                    throw new InvalidOperationException("Cannot cut & paste between workflows.");

                var context = new WorkflowDiagramUpdateContext(selection, WorkflowRuntime.Engine, workflowId, diagramId);
                var manager = new WorkflowDiagramUpdateManager(context, pointX, pointY, copyForm, selection.IsCut);
                result = manager.Merge();
            }

            return result;
        }

        /// <summary>
        /// Makes the activity inherit the workflow's runtime permissions. The ownership check
        /// matters because the authorization service receives only the activity id, so a mismatched
        /// pair would otherwise act on another workflow's activity.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void InheritWorkflowPermissions(Guid workflowId, Guid activityId)
        {
            var workflow = this.GetWorkflow(workflowId);

            VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.SetRuntimePermissions, WorkflowDesignTimeAuthorizedActions.View);

            if (workflow.GetActivity(activityId) == null)
            {
                throw new InvalidOperationException(string.Format("Provided activityId {0} does not belong to workflowId {1}", activityId, workflowId));
            }

            WorkflowRuntime.Engine.GetService<Security.IAuthorizationService>().InheritWorkflowPermissions(activityId);
        }

        /// <summary>
        /// Stores the selection in session for a later paste and checks only View, even for a cut.
        /// Any exception, including a failed permission check, clears the stored selection and
        /// returns an all-false status instead of throwing.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public PasteWorkflowElementsStatus CopyWorkflowElements(Guid workflowId, Guid diagramId, SelectedWorkflowDiagramElementProxy[] selectedElements, bool isCut)
        {
            try
            {
                Workflow sourceWorkflow = DesignService.GetWorkflow(workflowId);
                VerifyDesignTimePermissions(sourceWorkflow, WorkflowDesignTimeAuthorizedActions.View);

                var activitiesSelected = selectedElements.Where(se => se.Type == WorkflowDiagramElementType.Activity)
                                                         .Select(se => se.Id)
                                                         .ToList();
                bool hasForms = false;

                // hasForms is set only when exactly one activity is selected and it is a
                // FormActivity. Selecting two form activities leaves it false.
                if (activitiesSelected.Count == 1)
                {
                    var activity = sourceWorkflow.GetActivity(activitiesSelected[0]);
                    if (activity != null && activity is FormActivity)
                        hasForms = true;
                }

                var selection = new WorkflowDiagramElementsSelection(workflowId, 
                                                                     diagramId, 
                                                                     selectedElements, 
                                                                     hasForms, 
                                                                     isCut);
                // Any earlier selection in this session is overwritten.
                this.Session[CopyContextSessionKey] = selection;
                return new PasteWorkflowElementsStatus(hasForms, true, isCut, String.Empty, diagramId);
            }
            catch
            {
                this.Session[CopyContextSessionKey] = null;
                return new PasteWorkflowElementsStatus(false, false, false);
            }
        }

        /// <summary>
        /// Clears the selection only when it is a cut, so a copied selection stays available for
        /// repeated pastes. The returned status is always all-false.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public PasteWorkflowElementsStatus ClearCopyContext()
        {
            var selection = this.Session[CopyContextSessionKey] as WorkflowDiagramElementsSelection;
            if (selection != null && selection.IsCut)
            {
                this.Session[CopyContextSessionKey] = null;
            }

            return new PasteWorkflowElementsStatus(false, false, false);
        }

        /// <summary>
        /// Tells the client whether the session selection can be pasted into this diagram, and
        /// whether to ask about copying forms. Permissions are checked only when a selection
        /// exists.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public PasteWorkflowElementsStatus GetPasteWorkflowElementsStatus(Guid workflowId, Guid diagramId)
        {
            var selection = this.Session[CopyContextSessionKey] as WorkflowDiagramElementsSelection;

            PasteWorkflowElementsStatus result = null;

            if (selection == null)
            {
                result = new PasteWorkflowElementsStatus(false, false, false, "No workflow elements were selected.", Guid.Empty);
            }
            else
            {
                VerifyDesignTimePermissions(workflowId, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);

                bool isSameDiagram = diagramId == selection.DiagramId;
                bool isSameWorkflow = selection.WorkflowId == workflowId;

                // A cut pasted back into the diagram it came from is reported as not pastable,
                // with an error message.
                if (selection.IsCut && isSameDiagram)
                {
                    result = new PasteWorkflowElementsStatus(selection.ShouldAskCopyForm, false, selection.IsCut, "Cannot cut & paste into the same diagram.", selection.DiagramId);
                }
                else
                {
                    bool hasItems = selection.Elements.Any();
                    // The earlier branch has already excluded a cut into the same diagram, so here
                    // canPaste equals hasItems.
                    bool canPaste = (!selection.IsCut || !isSameDiagram) && hasItems;
                    // The copy-form question is asked only within the source workflow. For
                    // example, copying one form activity and opening the status on another
                    // workflow gives askCopyForm false.
                    bool askCopyForm = isSameWorkflow && selection.ShouldAskCopyForm;

                    string errorMessage = !canPaste && !hasItems ? "No workflow elements were selected." : null;

                    result = new PasteWorkflowElementsStatus(askCopyForm, canPaste, selection.IsCut, errorMessage, selection.DiagramId);
                    if (selection.IsCut)
                    {
                        // For a cut, the client receives the non-link element ids so it can remove
                        // those shapes from the source view.
                        result.ElementsRemoved = new List<Guid>(selection.Elements.Where(e => !e.IsLink).Select(e => e.Id));
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// Builds a breadcrumb path to a container with the root workflow first and the requested
        /// container last. For example, with container C2 inside C1 and diagramId being C1's
        /// diagram, the path starts as [C2]. The lookup for C1's diagram then finds C1, giving [C1,
        /// C2]. The loop stops when the lookup returns null, and the workflow is prepended to give
        /// [W, C1, C2].
        /// </summary>
        [WebMethod(EnableSession = true)]
        public WorkflowDiagramProxy GetWorkflowDiagramByContainerId(Guid workflowId, Guid diagramId, Guid containerElementId)
        {
            var workflow = DesignService.GetWorkflow(workflowId);
            VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.View);

            // Current diagram
            WorkflowDiagram diag = workflow.GetChildDiagram(diagramId);

            WorkflowDiagramProxy result = null;
            List<WorkflowDiagramProxy> path = new List<WorkflowDiagramProxy>();

            var containerElement = diag.Elements.OfType<ContainerWorkflowDiagramElement>().FirstOrDefault(e => e.Id == containerElementId);
            result = new WorkflowDiagramProxy(containerElement);

            path.Insert(0, new WorkflowDiagramProxy(containerElement));

            var parentElement = workflow.DiagramManager.LookupContainerElementByDiagram(diag);

            // Each step climbs to the container that owns the current container element's diagram.
            while (parentElement != null)
            {
                path.Insert(0, new WorkflowDiagramProxy(parentElement));
                parentElement = workflow.DiagramManager.LookupContainerElementByDiagram(parentElement.Diagram);
            }

            path.Insert(0, new WorkflowDiagramProxy(workflow));
            result.Path = path.ToArray();

            return result;
        }

        /// <summary>
        /// Returns the diagram that holds an activity, together with its breadcrumb path. For the
        /// primary diagram, both the result and the single path entry are the workflow. Otherwise
        /// the path is built the same way as in GetWorkflowDiagramByContainerId, starting from the
        /// container that owns the activity's diagram.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public WorkflowDiagramProxy GetWorkflowDiagramByActivityId(Guid workflowId, Guid activityId)
        {
            var workflow = DesignService.GetWorkflow(workflowId);
            VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.View);

            // WorkflowDiagram that contains the activity
            WorkflowDiagram activityDiag = workflow.DiagramManager.LookupDiagramByActivity(activityId);

            WorkflowDiagramProxy result = null;
            if (activityDiag.Type == WorkflowDiagramType.Primary)
            {
                result = new WorkflowDiagramProxy(workflow);
                result.Path = new WorkflowDiagramProxy[] { new WorkflowDiagramProxy(workflow) };
            }
            else
            {
                List<WorkflowDiagramProxy> path = new List<WorkflowDiagramProxy>();

                var containerElement = workflow.DiagramManager.LookupContainerElementByDiagram(activityDiag);
                result = new WorkflowDiagramProxy(containerElement);

                path.Insert(0, new WorkflowDiagramProxy(containerElement));

                containerElement = workflow.DiagramManager.LookupContainerElementByDiagram(containerElement.Diagram);

                while (containerElement != null)
                {
                    path.Insert(0, new WorkflowDiagramProxy(containerElement));
                    containerElement = workflow.DiagramManager.LookupContainerElementByDiagram(containerElement.Diagram);
                }
                path.Insert(0, new WorkflowDiagramProxy(workflow));
                result.Path = path.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Registration is ensured on every call before the named toolbox service is fetched, so
        /// callers never need to register it themselves.
        /// </summary>
        private static ToolboxService GetToolboxService()
        {
            ActivityToolboxHelper.EnsureToolboxRegistered();
            return ToolboxService.GetRegisteredToolboxService("Sequence.WorkflowDesigner");
        }

        /// <summary>
        /// Builds the proxy for a new activity element. A failure to read the activity's image
        /// attribute is swallowed and gives an empty image string. A non-null geometry is also
        /// applied to the element's position.
        /// </summary>
        private static ActivityWorkflowDiagramElementProxy GetWorkflowDiagramActivityElementProxy(ActivityWorkflowDiagramElement element, Activity activity, DiagramElementGeometry geometry)
        {
            ActivityImageAttribute attribute = null;
            try
            {
                attribute = WfUtil.GetActivityImageAttribute(activity);
            }
            catch
            {
                // Handles activities with no image (e.g: InvokeWorkflowActivity, InstantiateWorkflowActivity) 
                System.Diagnostics.Debug.WriteLine("Could not get activity image attribute in WorkflowBuilderService.GetWorkflowDiagramActivityElementProxy");
            }

            string image = attribute != null ? attribute.GetImage(activity) : string.Empty;

            if (geometry != null)
            {
                FixDiagramElementGeometry(element, geometry);
            }

            return new ActivityWorkflowDiagramElementProxy(element, activity.GetType(), image);
        }

        /// <summary>
        /// Turns a toolbox id into a new activity. Plain activity items are created from the
        /// definition factory's type, using the engine as the service provider, and leave the out
        /// values false and Guid.Empty. Snippet items are built by their template builder, which
        /// also supplies the data-source flag and a diagram element template id. Any other item
        /// type throws NotSupportedException.
        /// </summary>
        private static Activity CreateActivity(Workflow workflow, string toolId, out bool forceDataSourceGeneration, out Guid diagramElementTemplateId)
        {
            forceDataSourceGeneration = false;
            diagramElementTemplateId = Guid.Empty;

            var toolboxItem = GetToolboxService().GetToolboxItem(toolId);
            if (toolboxItem is ActivityToolboxItem)
            {
                var id = new Guid(toolId);
                var engine = WorkflowRuntime.Engine;
                Type activityType = engine.GetServiceWithCheck<IWorkflowDefinitionService>().Factory.GetActivityType(id);
                return (Activity)System.ComponentModel.TypeDescriptor.CreateInstance(engine, activityType, null, null);
            }
            if (toolboxItem is ActivitySnippetToolboxItem)
            {
                ActivityTemplateBuilder builder = ActivityTemplateBuilderManager.Instance.GetTemplateBuilder(new Guid(toolId));
                forceDataSourceGeneration = builder.ForceDataSourceGeneration;
                diagramElementTemplateId = builder.DiagramElementTemplateId;
                return builder.Build(workflow, WorkflowRuntime.Engine);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// A link leaving a container starts at the container diagram's end activity. Any other
        /// element, or a container with unresolved references, keeps the id passed in.
        /// </summary>
        private static Guid GetSourceActivityIdIfContainer(Guid sourceActivityId, WorkflowDiagramElement sourceContainerElement)
        {
            ContainerWorkflowDiagramElement sourceElement = sourceContainerElement as ContainerWorkflowDiagramElement;
            if (sourceElement != null && sourceElement.DiagramRef != null && sourceElement.DiagramRef.Diagram != null)
            {
                ContainerWorkflowDiagram sourceDiagram = (Sequence.Diagrams.ContainerWorkflowDiagram)sourceElement.DiagramRef.Diagram;
                if (sourceDiagram.EndEventActivity != null && sourceDiagram.EndEventActivity.Activity != null)
                {
                    sourceActivityId = sourceDiagram.EndEventActivity.ToId;
                }
            }

            return sourceActivityId;
        }

        /// <summary>
        /// A link entering a container ends at the container diagram's start activity. Otherwise
        /// the given id is returned unchanged.
        /// </summary>
        private static Guid GetTargetActivityIdIfContainer(Guid targetActivityId, WorkflowDiagramElement targetContainerElement)
        {
            ContainerWorkflowDiagramElement targetElement = targetContainerElement as ContainerWorkflowDiagramElement;
            if (targetElement != null && targetElement.DiagramRef != null && targetElement.DiagramRef.Diagram != null)
            {
                ContainerWorkflowDiagram targetDiagram = (Sequence.Diagrams.ContainerWorkflowDiagram)targetElement.DiagramRef.Diagram;
                if (targetDiagram.StartEventActivity != null && targetDiagram.StartEventActivity.Activity != null)
                {
                    targetActivityId = targetDiagram.StartEventActivity.ToId;
                }
            }

            return targetActivityId;
        }

        /// <summary>
        /// Position always comes from the geometry. Size comes from it only for swimlanes, so other
        /// elements keep their default or template size.
        /// </summary>
        private static void FixDiagramElementGeometry(WorkflowDiagramElement element, DiagramElementGeometry geometry)
        {
            element.PointX = geometry.PointX;
            element.PointY = geometry.PointY;
            if (element.Type == WorkflowDiagramElementType.Swimlane)
            {
                element.Width = geometry.Width;
                element.Height = geometry.Height;
            }
        }

        /// <summary>
        /// The builder's DiagramElementType is compared for exact equality, so a type not listed,
        /// including a subtype, yields null.
        /// </summary>
        private WorkflowDiagramElementProxy CreateDiagramElementByTemplate(Guid workflowId, Guid diagramId, string toolId, DiagramElementGeometry geometry)
        {
            var builder = DiagramElementTemplateBuilderManager.Instance.GetTemplateBuilder(new Guid(toolId));
            Type type = builder.DiagramElementType;
            if (type == typeof(SwimlaneWorkflowDiagramElement))
            {
                return this.CreateDiagramSwimlaneElement(workflowId, diagramId, geometry, builder);
            }
            else if (type == typeof(LabelWorkflowDiagramElement))
            {
                return this.CreateLabelWorkflowDiagramElement(workflowId, diagramId, geometry, builder);
            }
            else if (type == typeof(CommentWorkflowDiagramElement))
            {
                return this.CreateCommentWorkflowDiagramElement(workflowId, diagramId, geometry, builder);
            }
            else if (type == typeof(ContainerWorkflowDiagramElement))
            {
                return this.CreateContainerWorkflowDiagramElement(workflowId, diagramId, geometry, builder);
            }

            return null;
        }

        private SwimlaneWorkflowDiagramElementProxy CreateDiagramSwimlaneElement(Guid workflowId, Guid diagramId, DiagramElementGeometry geometry)
        {
            return this.CreateDiagramSwimlaneElement(workflowId, diagramId, geometry, null);
        }

        /// <summary>
        /// The edit context is opened on the diagram alone, because only an element is added. The
        /// template builder receives the loaded workflow and diagram, not the edit copies. If the
        /// builder produces something other than a swimlane, the method returns null without
        /// submitting.
        /// </summary>
        private SwimlaneWorkflowDiagramElementProxy CreateDiagramSwimlaneElement(Guid workflowId, Guid diagramId, DiagramElementGeometry geometry, DiagramElementTemplateBuilder templateBuilder)
        {
            var workflow = this.GetWorkflow(workflowId);
            var designService = WorkflowRuntime.Engine.GetService<IWorkflowDesignService>();

            SwimlaneWorkflowDiagramElementProxy result = null;

            WorkflowDiagram diag = workflow.GetChildDiagram(diagramId);
            using (WorkflowEditContext context = designService.RequestEditContext(diag))
            {
                WorkflowDiagram workflowDiag = (WorkflowDiagram)context.RootWorkflowElement;
                SwimlaneWorkflowDiagramElement element = null;
                if (templateBuilder == null)
                {
                    element = new SwimlaneWorkflowDiagramElement();
                }
                else
                {
                    element = templateBuilder.Build(workflow, diag) as SwimlaneWorkflowDiagramElement;
                }
                if (element == null)
                {
                    return null;
                }

                // An empty text gets a default caption. Geometry supplies both position and size
                // because this element is a swimlane.
                if (string.IsNullOrEmpty(element.Text))
                    element.Text = "Swimlane";
                
                FixDiagramElementGeometry(element, geometry);
                workflowDiag.Elements.AddSwimlaneDiagramElement(element);

                result = new SwimlaneWorkflowDiagramElementProxy(element);
                context.SubmitChanges();
            }

            return result;
        }

        private WorkflowDiagramElementProxy CreateCommentWorkflowDiagramElement(Guid workflowId, Guid diagramId, DiagramElementGeometry geometry)
        {
            return this.CreateCommentWorkflowDiagramElement(workflowId, diagramId, geometry, null);
        }

        /// <summary>
        /// Adds a comment element to one diagram. Zero width or height becomes 100 by 60 and empty
        /// text gets placeholder text. Only the position is taken from the geometry, so its width
        /// and height are ignored.
        /// </summary>
        private WorkflowDiagramElementProxy CreateCommentWorkflowDiagramElement(Guid workflowId, Guid diagramId, DiagramElementGeometry geometry, DiagramElementTemplateBuilder templateBuilder)
        {
            var workflow = this.GetWorkflow(workflowId);
            var designService = WorkflowRuntime.Engine.GetService<IWorkflowDesignService>();

            CommentWorkflowDiagramElementProxy result = null;
            WorkflowDiagram diag = workflow.GetChildDiagram(diagramId);
             
            using (WorkflowEditContext context = designService.RequestEditContext(diag))
            {
                WorkflowDiagram workflowDiag = (WorkflowDiagram)context.RootWorkflowElement;
                CommentWorkflowDiagramElement element = null;
                if (templateBuilder == null)
                {
                    element = new CommentWorkflowDiagramElement();
                }
                else
                {
                    element = templateBuilder.Build(workflow, diag) as CommentWorkflowDiagramElement;
                }

                if (element == null)
                    return null;

                if (element.Width == 0)
                    element.Width = 100;
                if (element.Height == 0)
                    element.Height = 60;
                if (string.IsNullOrEmpty(element.Text))
                    element.Text = "Insert text here";
                element.PointX = geometry.PointX;
                element.PointY = geometry.PointY;
                workflowDiag.Elements.Add(element);

                result = new CommentWorkflowDiagramElementProxy(element);
                context.SubmitChanges();
            }

            return result;
        }

        private WorkflowDiagramElementProxy CreateContainerWorkflowDiagramElement(Guid workflowId, Guid diagramId, DiagramElementGeometry geometry)
        {
            return this.CreateContainerWorkflowDiagramElement(workflowId, diagramId, geometry, null);
        }

        /// <summary>
        /// Adds a container, which needs more than an element: a new container diagram holding
        /// start and end container activities, their diagram elements, and a link between them. The
        /// edit context is opened on the whole workflow because diagrams, activities and links are
        /// added, not just one element. Returning null for a non-container template exits before
        /// any of this is built.
        /// </summary>
        private WorkflowDiagramElementProxy CreateContainerWorkflowDiagramElement(Guid workflowId, Guid diagramId, DiagramElementGeometry geometry, DiagramElementTemplateBuilder templateBuilder)
        {
            var workflow = this.GetWorkflow(workflowId);
            var designService = WorkflowRuntime.Engine.GetService<IWorkflowDesignService>();

            ContainerWorkflowDiagramElementProxy result = null;

            using (WorkflowEditContext context = designService.RequestEditContext(workflow))
            {
                Workflow editWorkflow = (Workflow)context.RootWorkflowElement;

                ContainerWorkflowDiagramElement element = null;
                if (templateBuilder == null)
                {
                    element = new ContainerWorkflowDiagramElement();
                }
                else
                {
                    element = templateBuilder.Build(workflow, workflow.Diagrams[diagramId]) as ContainerWorkflowDiagramElement;
                }

                if (element == null)
                    return null;
           
                //Add data to represent the container in the workflow
                WorkflowDiagram diag = editWorkflow.GetChildDiagram(diagramId);
                // The new diagram is registered with the workflow before it is filled in.
                ContainerWorkflowDiagram containerDiagram = new ContainerWorkflowDiagram();
                editWorkflow.Diagrams.Add(containerDiagram);
                StartContainerActivity startContainerActivity = new StartContainerActivity();
                EndContainerActivity endContainerActivity = new EndContainerActivity();
                ActivityWorkflowDiagramElement sactivityElement = new ActivityWorkflowDiagramElement();
                sactivityElement.ActivityRef.ToId = startContainerActivity.Id;
                ActivityWorkflowDiagramElement eActivityElement = new ActivityWorkflowDiagramElement();
                eActivityElement.ActivityRef.ToId = endContainerActivity.Id;
                containerDiagram.Elements.AddActivityDiagramElement(sactivityElement);
                containerDiagram.Elements.AddActivityDiagramElement(eActivityElement);

                // Only the start element is moved down; the end element keeps its default
                // position.
                sactivityElement.PointY = 10;

                // This start-to-end link gives the empty container a path through it.
                // GetSourceActivityIdIfContainer and GetTargetActivityIdIfContainer rely on the
                // start and end references set just below.
                Link masterLink = new Link();
                masterLink.SourceActivityId = startContainerActivity.Id;
                masterLink.TargetActivityId = endContainerActivity.Id;
                editWorkflow.Links.Add(masterLink);

                //Add to the workflow, so now we don't need to worry about container workflow.
                editWorkflow.Activities.Add(startContainerActivity);
                editWorkflow.Activities.Add(endContainerActivity);

                // The container element points at its diagram by id, which is what DeleteContainer
                // and the container id mapping follow.
                element.DiagramRef = new WorkflowDiagramReference(containerDiagram.Id);
                containerDiagram.StartEventActivity = new ActivityReference(startContainerActivity.Id);
                containerDiagram.EndEventActivity = new ActivityReference(endContainerActivity.Id);

                //Add container to the original flowchart
                diag.Elements.Add(element);

                // An empty alias falls back to the element's name, and a zero size becomes 108 by
                // 58.
                if (string.IsNullOrEmpty(element.Alias))
                {
                    element.Alias = element.Name;
                }
                if (element.Width == 0)
                    element.Width = 108;
                if (element.Height == 0)
                    element.Height = 58;

                element.PointX = geometry.PointX;
                element.PointY = geometry.PointY;
                
                result = new ContainerWorkflowDiagramElementProxy(element); 
                context.SubmitChanges();
            }

            return result;
        }

        private WorkflowDiagramElementProxy CreateLabelWorkflowDiagramElement(Guid workflowId, Guid diagramId, DiagramElementGeometry geometry)
        {
            return this.CreateLabelWorkflowDiagramElement(workflowId, diagramId, geometry, null);
        }

        /// <summary>
        /// Works like the comment creator, with the same 100 by 60 default size and placeholder
        /// text, and the position only from the geometry.
        /// </summary>
        private WorkflowDiagramElementProxy CreateLabelWorkflowDiagramElement(Guid workflowId, Guid diagramId, DiagramElementGeometry geometry, DiagramElementTemplateBuilder templateBuilder)
        {
            var workflow = this.GetWorkflow(workflowId);
            var designService = WorkflowRuntime.Engine.GetService<IWorkflowDesignService>();

            LabelWorkflowDiagramElementProxy result = null;

            WorkflowDiagram diag = workflow.GetChildDiagram(diagramId);

            using (WorkflowEditContext context = designService.RequestEditContext(diag))
            {
                WorkflowDiagram workflowDiag = (WorkflowDiagram)context.RootWorkflowElement;

                LabelWorkflowDiagramElement element = null;
                if (templateBuilder == null)
                {
                    element = new LabelWorkflowDiagramElement();
                }
                else
                {
                    element = templateBuilder.Build(workflow, diag) as LabelWorkflowDiagramElement;
                }

                if (element == null)
                    return null;

                if (element.Width == 0)
                    element.Width = 100;
                if (element.Height == 0)
                    element.Height = 60;
                if (string.IsNullOrEmpty(element.Text))
                    element.Text = "Insert text here";

                element.PointX = geometry.PointX;
                element.PointY = geometry.PointY;
                workflowDiag.Elements.Add(element);

                result = new LabelWorkflowDiagramElementProxy(element);
                
                context.SubmitChanges();
            }

            return result;
        }

        /// <summary>
        /// Runs in two phases on one designer host. In the first, the resolution services resolve
        /// the workflow; the activity and its diagram element are created and everything is
        /// submitted. In the second, the services are swapped to resolve the new activity, and a
        /// second edit context submits only data table changes.
        /// </summary>
        private ActivityWorkflowDiagramElementProxy CreateActivityWorkflowDiagramElement(Guid workflowId, Guid diagramId, string toolId, DiagramElementGeometry geometry)
        {
            using (var services = new ServiceContainer(WorkflowRuntime.Engine))
            {
                // Provides a workflow, needed for unmanaged activities
                var workflowResolutionService = new WorkflowResolutionService(workflowId);
                // The same object is registered under both resolution interfaces, so root and
                // component lookups agree on the workflow.
                services.AddService(typeof(IRootComponentResolutionService), workflowResolutionService);
                services.AddService(typeof(IComponentResolutionService), workflowResolutionService);

                var designerHost = new ComponentDesignerHost(HttpContext.Current, services);

                ActivityWorkflowDiagramElementProxy proxy = null;
                Activity activity;
                Workflow workflow;
                Guid diagramElementTemplateId;
                Guid activityId;
                bool forceDataSourceGeneration;

                using (IComponentEditContext context = designerHost.RequestEditContext(out workflow))
                {
                    activity = CreateActivity(workflow, toolId, out forceDataSourceGeneration, out diagramElementTemplateId);
                    workflow.Activities.Add(activity);

                    WorkflowDiagram diag = workflow.GetChildDiagram(diagramId);

                    ActivityWorkflowDiagramElement element = null;
                    // A snippet can name a diagram element template. If none is named, or the
                    // build gives no activity element, a plain ActivityWorkflowDiagramElement is
                    // used.
                    if (diagramElementTemplateId != Guid.Empty)
                    {
                        var builder = DiagramElementTemplateBuilderManager.Instance.GetTemplateBuilder(diagramElementTemplateId);
                        if (builder != null)
                        {
                            element = builder.Build(workflow, diag) as ActivityWorkflowDiagramElement;
                        }
                    }
                    if (element == null)
                    {
                        element = new ActivityWorkflowDiagramElement();
                    }
                    element.ActivityRef.ToId = activity.Id;
                    diag.Elements.AddActivityDiagramElement(element);
                    FixDiagramElementGeometry(element, geometry);
                    proxy = GetWorkflowDiagramActivityElementProxy(element, activity, geometry);
                    // The id is captured inside the first context because the second phase
                    // resolves the activity by this id.
                    activityId = activity.Id;
                    context.SubmitChanges();
                }

                // Change resolution process
                services.RemoveService(typeof(IRootComponentResolutionService));
                services.RemoveService(typeof(IComponentResolutionService));

                var activityResolutionService = new ActivityResolutionService(activityId, workflowId);
                services.AddService(typeof(IRootComponentResolutionService), activityResolutionService);
                services.AddService(typeof(IComponentResolutionService), activityResolutionService);
                
                using (IComponentEditContext context = designerHost.RequestEditContext(out activity))
                {
                    // Definition changes were already submitted in the first phase. Only data
                    // table changes are committed here, and a snippet that requires data source
                    // generation switches them on.
                    context.SubmitChangesOptions.ApplyDefinitionChanges = false;
                    if (forceDataSourceGeneration && !context.SubmitChangesOptions.ApplyDataTableChanges)
                    {
                        context.SubmitChangesOptions.ApplyDataTableChanges = true;
                    }
                    if (context.SubmitChangesOptions.ApplyDataTableChanges)
                    {
                        context.SubmitChanges();
                    }
                }

                return proxy;
            }
        }

        /// <summary>
        /// Looks only in the diagram given by diagramId and only at elements of type T. No match
        /// means nothing changes.
        /// </summary>
        private void DeleteElementInternal<T>(Workflow editWorkflow, Guid diagramId, Guid diagramElementId) where T : WorkflowDiagramElement
        {
            WorkflowDiagram diag = editWorkflow.GetChildDiagram(diagramId);

            var element = diag.Elements.OfType<T>().FirstOrDefault(e => e.Id == diagramElementId);
            if (element != null)
            {
                diag.Elements.Remove(element);
            }
        }

        /// <summary>
        /// Parses a style of semicolon-separated key=value pairs into a link diagram element, or
        /// returns null when the style is blank or has fewer than two parts. For example,
        /// "ExitX=1;ExitY=0.5;EntryX=0;EntryY=0.5" sets all four points, while "ExitX=1" alone
        /// returns null.
        /// </summary>
        private LinkWorkflowDiagramElement CreateUpdateLinkWorkflowDiagramElement(Link link, string style, LinkWorkflowDiagramElement diagramElement = null)
        {
            if (!string.IsNullOrWhiteSpace(style))
            {
                var properties = style.Split(';');

                if (properties.Count() > 1)
                {
                    LinkWorkflowDiagramElement linkElement = diagramElement ?? new LinkWorkflowDiagramElement();

                    // When an existing element is passed in, it is re-pointed at this link only if
                    // its reference differs.
                    if (linkElement.LinkRef.ToId != link.Id)
                    {
                        linkElement.LinkRef.ToId = link.Id;
                    }

                    // Keys are matched case-insensitively. Values are parsed as invariant-culture
                    // floats, and a missing or unparsable value becomes null. A key repeated in
                    // any casing makes the dictionary construction throw ArgumentException.
                    var valueMap = new Dictionary<string, double?>(properties.Select(value => value.Split('='))
                                                                             .ToDictionary(pair => pair[0], pair =>
                                                                             {
                                                                                 if (pair.Count() <= 1) return (double?)null;
                                                                                 double value;
                                                                                 if (!double.TryParse(pair[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) return (double?)null;
                                                                                 return value;
                                                                             }), StringComparer.OrdinalIgnoreCase);


                    // Missing keys set the matching point to null, so updating an existing element
                    // also clears any point left out of the style.
                    linkElement.ExitX = valueMap.ContainsKey("ExitX") ? valueMap["ExitX"] : (double?)null;
                    linkElement.ExitY = valueMap.ContainsKey("ExitY") ? valueMap["ExitY"] : (double?)null;
                    linkElement.EntryX = valueMap.ContainsKey("EntryX") ? valueMap["EntryX"] : (double?)null;
                    linkElement.EntryY = valueMap.ContainsKey("EntryY") ? valueMap["EntryY"] : (double?)null;

                    return linkElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Performs no permission check of its own; both callers check before calling it. For each
        /// consecutive pair, container ids are mapped to inner activities, and a pair that is
        /// already linked is skipped without returning a proxy. Every new link uses Continue
        /// redirect mode and gets a diagram element only when the style parses.
        /// </summary>
        private LinkWorkflowDiagramElementProxy[] QuickBindWorkflowElements(Guid workflowId, Guid diagramId, Guid[] elementIds, string style)
        {
            var workflow = this.GetWorkflow(workflowId);

            List<LinkWorkflowDiagramElementProxy> links = new List<LinkWorkflowDiagramElementProxy>();

            using (WorkflowEditContext context = DesignService.RequestEditContext(workflow))
            {
                Workflow editWorkflow = (Workflow)context.RootWorkflowElement;
                WorkflowDiagram diag = editWorkflow.GetChildDiagram(diagramId);

                for (int i = 0; i < elementIds.Length - 1; i++)
                {
                    var sourceId = elementIds[i];
                    var targetId = elementIds[i + 1];

                    var sourceActivityId = elementIds[i];
                    var targetActivityId = elementIds[i + 1];

                    var sourceElement = diag.GetWorkflowDiagramElement(sourceId);
                    var targetElement = diag.GetWorkflowDiagramElement(targetId);

                    sourceActivityId = GetSourceActivityIdIfContainer(sourceId, sourceElement);
                    targetActivityId = GetTargetActivityIdIfContainer(targetId, targetElement);

                    // Duplicates are detected on the mapped activity ids, so linking to a
                    // container twice is treated as the same link.
                    bool existLink = editWorkflow.Links.Any(l => l.SourceActivityId == sourceActivityId
                                                                 && l.TargetActivityId == targetActivityId);
                    if (!existLink)
                    {
                        //This is the default. Can be changed later on design time by 'Configure Link' task.
                        Link link = new Link();
                        link.SourceActivityId = sourceActivityId;
                        link.TargetActivityId = targetActivityId;
                        link.RedirectMode = WorkflowRedirectMode.Continue;

                        LinkWorkflowDiagramElement linkElement = this.CreateUpdateLinkWorkflowDiagramElement(link, style);
                        if (linkElement != null)
                        {
                            diag.Elements.AddLinkDiagramElement(linkElement);
                        }

                        LinkWorkflowDiagramElementProxy linkProxy = new LinkWorkflowDiagramElementProxy(sourceId.ToString(), targetId.ToString(), link.Id.ToString(), LinkType.Normal, linkElement, false);

                        links.Add(linkProxy);

                        editWorkflow.Links.Add(link);
                    }
                }

                context.SubmitChanges();
            }

            return links.ToArray();
        }

        /// <summary>
        /// Puts a new IfElse activity between source and target at the given point. With an empty
        /// linkId, a new link from the source is created; otherwise the existing link is retargeted
        /// to the IfElse and keeps its own source. A new link from the IfElse to the target is then
        /// set as its true branch.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public ConnectorWorkflowDiagramElementProxy QuickBindWorkflowElementsWithIfElseActivity(Guid workflowId, Guid diagramId, Guid sourceElementId, Guid targetElementId, Guid linkId, double pointX, double pointY)
        {
            var links = new LinkWorkflowDiagramElementProxy[2];

            var workflow = this.GetWorkflow(workflowId);

            VerifyDesignTimePermissions(workflow, WorkflowDesignTimeAuthorizedActions.Edit, WorkflowDesignTimeAuthorizedActions.View);

            ConnectorWorkflowDiagramElementProxy connectorProxy = null;

            using (WorkflowEditContext context = DesignService.RequestEditContext(workflow))
            {
                Workflow editWorkflow = (Workflow)context.RootWorkflowElement;
                WorkflowDiagram diag = editWorkflow.GetChildDiagram(diagramId);

                IfElseActivity ifElseActivity = new IfElseActivity();
                editWorkflow.Activities.Add(ifElseActivity);

                ActivityWorkflowDiagramElement ifActivityElement = new ActivityWorkflowDiagramElement();
                ifActivityElement.ActivityRef.ToId = ifElseActivity.Id;
                editWorkflow.GetChildDiagram(diagramId).Elements.AddActivityDiagramElement(ifActivityElement);
                // Convert.ToInt32 rounds a half to the nearest even number, so 10.5 becomes 10 and
                // 11.5 becomes 12.
                ifActivityElement.PointX = Convert.ToInt32(pointX);
                ifActivityElement.PointY = Convert.ToInt32(pointY);
                ifActivityElement.Color = System.Drawing.Color.FromArgb(0x646478); //Required by App Studio. Color shows if Configure IfElse activity is clicked.

                DiagramElementGeometry geom = new DiagramElementGeometry
                                                {
                                                    PointX = ifActivityElement.PointX,
                                                    PointY = ifActivityElement.PointY,
                                                    Width = ifActivityElement.Width,
                                                    Height = ifActivityElement.Height
                                                };

                // The proxy starts with an empty link list and receives the incoming and outgoing
                // link proxies below, in that order.
                connectorProxy = new ConnectorWorkflowDiagramElementProxy(ifActivityElement, typeof(IfElseActivity), null, new List<LinkWorkflowDiagramElementProxy>());

                //Create link to ifElse Activity
                var sourcePrefix = sourceElementId;
                var targetPrefix = targetElementId;
                {
                    var sourceDiaElem = diag.GetWorkflowDiagramElement(sourceElementId);
                    var targetDiaElem = diag.GetWorkflowDiagramElement(targetElementId);
                    sourcePrefix = GetSourceActivityIdIfContainer(sourceElementId, sourceDiaElem);
                    targetPrefix = GetTargetActivityIdIfContainer(targetElementId, targetDiaElem);
                }
                Link existingLink = null;
                if (linkId == Guid.Empty)
                {
                    existingLink = new Link();
                }
                else
                {
                    existingLink = editWorkflow.GetLink(linkId);
                }
                // Whether new or existing, the link now ends at the IfElse activity.
                existingLink.TargetActivityId = ifElseActivity.Id;
                existingLink.RedirectMode = WorkflowRedirectMode.Continue;

                // A diagram element exists only for an existing link that has one. When it is
                // null, the outgoing link gets no diagram element either.
                LinkWorkflowDiagramElement existingLinkDia = diag.Workflow.DiagramManager.LookupDiagramElementByLink(existingLink);

                if (linkId == Guid.Empty)
                {
                    existingLink.SourceActivityId = sourcePrefix;
                    editWorkflow.Links.Add(existingLink);
                }
                connectorProxy.Links.Add(new LinkWorkflowDiagramElementProxy(sourceElementId.ToString(), ifElseActivity.Id.ToString(), existingLink.Id.ToString(), LinkType.Normal, existingLinkDia, false));

                //Create link away from IfElse Activity
                Link newLink = new Link();
                LinkWorkflowDiagramElement newLinkDia = null;
                // The old element's entry point moves to the outgoing link, which now reaches the
                // original target, and the retargeted link's entry is cleared.
                if (existingLinkDia != null)
                {
                    newLinkDia = new LinkWorkflowDiagramElement();
                    newLinkDia.LinkRef.ToId = newLink.Id;
                    newLinkDia.EntryX = existingLinkDia.EntryX;
                    newLinkDia.EntryY = existingLinkDia.EntryY;
                    existingLinkDia.EntryX = null;
                    existingLinkDia.EntryY = null;
                }
                newLink.SourceActivityId = ifElseActivity.Id;
                newLink.TargetActivityId = targetPrefix;
                newLink.RedirectMode = WorkflowRedirectMode.Continue;
                ifElseActivity.IfTrueLink = new LinkReference(newLink.Id);
                editWorkflow.Links.Add(newLink);

                if (newLinkDia != null)
                {
                    diag.Elements.AddLinkDiagramElement(newLinkDia);
                }
                // The outgoing link is reported as Success, while the incoming link is reported as
                // Normal.
                connectorProxy.Links.Add(new LinkWorkflowDiagramElementProxy(ifElseActivity.Id.ToString(), targetElementId.ToString(), newLink.Id.ToString(), LinkType.Success, newLinkDia, false));

                context.SubmitChanges();
            }

            return connectorProxy;
        }

        #region Private Methods

        /// <summary>
        /// Never throws for an unknown id; callers receive whatever TryGetWorkflow leaves in the
        /// out parameter and pass it on to the permission checks.
        /// </summary>
        private Workflow GetWorkflow(Guid workflowId)
        {
            Workflow workflow;
            DesignService.TryGetWorkflow(workflowId, out workflow);
            return workflow;
        }

        /// <summary>
        /// Loads the workflow by id and then applies the same check as the Workflow overload.
        /// </summary>
        private void VerifyDesignTimePermissions(Guid workflowId, params AuthorizedActionQualifiedName[] permissionActions)
        {
            var workflow = this.GetWorkflow(workflowId);
            this.VerifyDesignTimePermissions(workflow, permissionActions);
        }

        private void VerifyDesignTimePermissions(Workflow workflow, params AuthorizedActionQualifiedName[] permissionActions)
        {
            // All actions passed in go to the design service in a single call.
            DesignService.VerifyDesignTimePermissions(workflow, permissionActions);
        }

        #endregion Private Methods
    }
}

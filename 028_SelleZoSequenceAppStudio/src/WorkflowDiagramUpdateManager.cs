/*
 * Pastes a selection of diagram elements into a target diagram of the edited workflow. It either
 * moves them on a cut, or duplicates them together with their activities, links, forms and nested
 * container diagrams. Merge is the entry point: it validates a move, opens an edit context, runs
 * the move or copy steps, submits the definition and returns a proxy describing what was placed.
 * During a copy the processed* dictionaries map source objects to their copies and are shared by
 * every step, so an activity is duplicated at most once. Links are rewired only after all
 * activities exist. The nested helper positions placed elements relative to the paste anchor and
 * collects the elements and links that the returned proxy is built from.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.AppStudio.Proxies;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

#endregion

namespace SelleZo.Sequence.AppStudio
{
    /// <summary>
    /// A single instance performs one merge; a second Merge call returns null because the merged
    /// flag is set only after a successful submit.
    /// </summary>
    internal sealed class WorkflowDiagramUpdateManager
    {
        /// <summary>
        /// When true, form activities that get duplicated also get their own duplicated Form
        /// instead of sharing the source form.
        /// </summary>
        private bool copyForms;
        private bool merged;
        /// <summary>
        /// Selects the move path (elements removed from the source diagram) over the copy path in
        /// Merge.
        /// </summary>
        private bool isCut;
        private WorkflowDiagramUpdateContext context;
        private WorkflowDiagramUpdateManagerProxyHelper diagramUpdateManager;
        /// <summary>
        /// Maps a source activity id to the id of its copy; CopyActivity uses it to avoid
        /// duplicating twice, and TryCopyLink uses it to decide whether a link's target was copied.
        /// </summary>
        private Dictionary<Guid, Guid> processedSourceActivities;
        /// <summary>
        /// Maps a source link id to the id of the link duplicated from it in TryCopyLink.
        /// </summary>
        private Dictionary<Guid, Guid> processedSourceLinks;
        /// <summary>
        /// Maps a source diagram element id to the id of an already created copy, filled from the
        /// id map returned when a container diagram is duplicated.
        /// </summary>
        private Dictionary<Guid, Guid> processedDiagramElements;
        /// <summary>
        /// Maps a source container element id to the id of the container diagram copied for it; Add
        /// throws if the same container is processed twice.
        /// </summary>
        private Dictionary<Guid, Guid> processedContainers;
        /// <summary>
        /// Pairs each source activity with its copy, in the order CopyActivity created them;
        /// CopyLinks and FixCompensatableActivities iterate it.
        /// </summary>
        private Dictionary<Activity, Activity> processedActivities;
        private List<Guid> removedDiagramElements;

        #region Constructors

        /// <summary>
        /// anchorX and anchorY are the paste position; the helper derives the placement offset from
        /// them and the current selection at construction time.
        /// </summary>
        internal WorkflowDiagramUpdateManager(WorkflowDiagramUpdateContext mergeContext, int anchorX, int anchorY, bool copyForm, bool isCut)
        {
            context = mergeContext;
            copyForms = copyForm;
            this.isCut = isCut;
            processedSourceActivities = new Dictionary<Guid, Guid>();
            processedSourceLinks = new Dictionary<Guid, Guid>();
            processedDiagramElements = new Dictionary<Guid, Guid>();
            processedContainers = new Dictionary<Guid, Guid>();
            processedActivities = new Dictionary<Activity, Activity>();
            removedDiagramElements = new List<Guid>();
            diagramUpdateManager = new WorkflowDiagramUpdateManagerProxyHelper(anchorX, anchorY, mergeContext);
        }

        #endregion

        /// <summary>
        /// Returns null when this instance has already merged; otherwise returns a proxy for the
        /// elements and links placed in the target diagram.
        /// </summary>
        internal MultipleWorkflowDiagramElementsProxy Merge()
        {
            if (!merged)
            {
                // Validation runs before the edit context is requested, so an invalid move throws
                // without opening an edit.
                if (isCut)
                {
                    ValidateMove();
                }

                using (WorkflowEditContext editContext = context.RequestEditContext())
                {
                    var targetDiagram = context.EditedWorkflow.GetChildDiagram(context.TargetDiagramId);

                    // A move works entirely inside the edited workflow, while a copy reads from
                    // SourceWorkflow and writes into EditedWorkflow.
                    if (isCut)
                    {
                        var sourceDiagram = context.EditedWorkflow.GetChildDiagram(context.SourceDiagram.Id);
                        MoveWorkflowDiagramElements(targetDiagram, sourceDiagram);
                    }
                    else
                    {
                        var sourceDiagram = context.SourceWorkflow.GetChildDiagram(context.SourceDiagram.Id);
                        CopyWorkflowDiagramElements(sourceDiagram, targetDiagram);
                        // Must run after all activities are copied, since it relies on
                        // processedActivities being complete to decide whether a compensating
                        // activity has a copy.
                        FixCompensatableActivities();
                        // Runs last because TryCopyLink only copies links whose target activity
                        // already has an entry in processedSourceActivities.
                        CopyLinks();
                    }

                    editContext.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly, 6000);
                    // Set only after a successful submit, so an exception during the merge leaves
                    // the instance able to try again.
                    merged = true;
                    return diagramUpdateManager.CreateDiagramProxy();
                }
            }

            return null;
        }

        /// <summary>
        /// Re-creates each selected element in the target diagram, removes it from the source
        /// diagram, and then removes every link that would cross between moved and unmoved
        /// activities.
        /// </summary>
        private void MoveWorkflowDiagramElements(WorkflowDiagram targetDiagram, WorkflowDiagram sourceDiagram)
        {
            var movedActivities = new Dictionary<Guid, Activity>();
            var removeLinks = new Dictionary<Guid, Link>();

            // Only selected elements that actually belong to the source diagram are moved, matched
            // by the element comparer rather than by reference.
            var movedElements = sourceDiagram.Elements.Intersect(context.SelectedSourceDiagramElements, WorkflowElementComparer<WorkflowDiagramElement>.Default).ToList();

            foreach (WorkflowDiagramElement sourceElement in movedElements)
            {
                WorkflowDiagramElement targetElement = CopyWorkflowDiagramElement(sourceElement, targetDiagram);

                if (targetElement is ActivityWorkflowDiagramElement activityElement)
                {
                    if (activityElement.ActivityRef.Activity != null)
                    {
                        // Dictionary.Add throws if two moved elements reference the same activity
                        // id.
                        movedActivities.Add(activityElement.ActivityRef.ToId, activityElement.ActivityRef.Activity);
                    }
                }
                else if (targetElement is ContainerWorkflowDiagramElement containerElement)
                {
                    // The duplicate is created with an empty name, so the container keeps its
                    // original name by copying it from the source element.
                    containerElement.Name = ((ContainerWorkflowDiagramElement)sourceElement).Name;

                    if (containerElement.DiagramRef != null && containerElement.DiagramRef.Diagram != null)
                    {
                        ContainerWorkflowDiagram containerDiagram = (ContainerWorkflowDiagram)containerElement.DiagramRef.Diagram;

                        if (containerDiagram.StartEventActivity != null)
                        {
                            // A container's start and end event activities count as moved so links
                            // to and from the container's inner boundary are treated as internal.
                            movedActivities.Add(containerDiagram.StartEventActivity.ToId, containerDiagram.StartEventActivity.Activity);
                        }
                        if (containerDiagram.EndEventActivity != null)
                        {
                            movedActivities.Add(containerDiagram.EndEventActivity.ToId, containerDiagram.EndEventActivity.Activity);
                        }
                    }
                }

                diagramUpdateManager.AddWorkflowDiagramElement(sourceElement, targetElement);
                removedDiagramElements.Add(sourceDiagram.Id);
                // Removing inside the loop is possible because the loop iterates movedElements, a
                // separate list, not sourceDiagram.Elements.
                sourceDiagram.Elements.Remove(sourceElement);
            }

            foreach (Activity movedActivity in movedActivities.Values)
            {
                foreach (Link link in movedActivity.TargetLinks)
                {
                    // Outgoing links of a StartContainerActivity are never removed or reported;
                    // they stay inside their container.
                    if (movedActivity is StartContainerActivity)
                    {
                        continue;
                    }

                    // An outgoing link survives only if it was selected and its target also moved;
                    // example: A and B moved with A→B selected keeps the link, A→C with C left
                    // behind is removed.
                    if (context.SelectedLinks.Any(l => l.Id == link.Id) == false)
                    {
                        removeLinks.Add(link.Id, link);
                    }
                    else
                    {
                        if (movedActivities.ContainsKey(link.TargetActivityId) == false)
                        {
                            removeLinks.Add(link.Id, link);
                        }
                        else
                        {
                            diagramUpdateManager.AddLinkDiagramElement(link, LinkType.Normal);
                        }
                    }
                }

                // SourceActivities are the predecessors of the moved activity; a link from any
                // predecessor that stays behind is removed.
                foreach (Activity v in movedActivity.SourceActivities)
                {
                    if (movedActivities.ContainsKey(v.Id) == false)
                    {
                        // Remove Trigger links from Start Events that are not selected
                        // to avoid exceptions caused by having a start event activity
                        // without a trigger link
                        Link removeLink = v.TargetLinks.SingleOrDefault<Link>(l => l.TargetActivityId == movedActivity.Id);

                        // SingleOrDefault throws if the predecessor has more than one link into
                        // the same moved activity.
                        if (removeLink != null)
                        {
                            removeLinks.Add(removeLink.Id, removeLink);
                        }
                    }
                }
            }

            // Remove links of other diagram before their activity elements are removed.
            foreach (Link selectedLink in removeLinks.Values)
            {
                // Links are collected first and removed afterwards because removing them while
                // enumerating TargetLinks would modify the collections being iterated.
                context.EditedWorkflow.Links.Remove(selectedLink);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException at the first selected element that cannot be moved,
        /// before any change is made.
        /// </summary>
        private void ValidateMove()
        {
            // check if the move is valid
            foreach (var element in context.SelectedSourceDiagramElements)
            {
                ActivityWorkflowDiagramElement activityElement = element as ActivityWorkflowDiagramElement;

                if (activityElement != null && activityElement.ActivityRef.Activity != null)
                {
                    if (activityElement.ActivityRef.Activity is StartEventActivity)
                    {
                        throw new InvalidOperationException("Cannot move Start Activity.");
                    }

                    if (activityElement.ActivityRef.Activity is StartContainerActivity)
                    {
                        throw new InvalidOperationException("Cannot move StartContainer Activity");
                    }

                    if (activityElement.ActivityRef.Activity is EndContainerActivity)
                    {
                        throw new InvalidOperationException("Cannot move EndContainer Activity");
                    }
                }

                // The target check applies only when the target diagram is a container diagram;
                // pasting into a non-container diagram cannot create a cycle.
                var targetContainerDiagram = context.SourceWorkflow.GetChildDiagram(context.TargetDiagramId) as ContainerWorkflowDiagram;

                if (targetContainerDiagram != null)
                {
                    ContainerWorkflowDiagramElement containerElement = element as ContainerWorkflowDiagramElement;

                    // Prevents moving a container into its own diagram or a nested one, which
                    // would make the diagram hierarchy cyclic.
                    if (containerElement != null && IsContainerChildOf(containerElement, context.TargetDiagramId))
                    {
                        throw new InvalidOperationException("Cannot move Container Diagram into itself or any of its descendants.");
                    }
                }
            }
        }

        /// <summary>
        /// Recursively walks the container's diagram and its nested containers; example: container
        /// C refers to diagram D1, D1 holds container C2 referring to D2, so a target of D2 returns
        /// true.
        /// </summary>
        private bool IsContainerChildOf(ContainerWorkflowDiagramElement containerElement, Guid targetDiagramId)
        {
            if (containerElement.DiagramRef != null)
            {
                if (containerElement.DiagramRef.ToId == targetDiagramId)
                {
                    return true;
                }

                foreach (ContainerWorkflowDiagramElement childElement in containerElement.DiagramRef.Diagram.GetContainerWorkflowDiagramElements())
                {
                    if (IsContainerChildOf(childElement, targetDiagramId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Rewires links between copied activities; if-else and split activities handle their
        /// branch links themselves and skip the generic outgoing-link pass.
        /// </summary>
        private void CopyLinks()
        {
            foreach (KeyValuePair<Activity, Activity> pair in processedActivities)
            {
                //pair.Key: original activity
                //pair.Value: copied activity
                var sourceActivity = pair.Key;
                var copiedActivity = pair.Value;

                // Fix if else links on the already processed if else
                var copiedIfElse = copiedActivity as IfElseActivity;
                // For if-else activities only the IfTrue and Else links are copied, so they keep
                // their Success and Failure link types.
                if (copiedIfElse != null)
                {
                    var sourceIfElse = sourceActivity as IfElseActivity;
                    if (sourceIfElse != null)
                    {
                        CopyIfElseActivity(sourceIfElse, copiedIfElse);
                        continue;
                    }
                }

                if (copiedActivity is SplitActivity copiedSplit)
                {
                    if (sourceActivity is SplitActivity sourceSplit)
                    {
                        CopySplitActivity(sourceSplit, copiedSplit);
                        continue;
                    }
                }

                // Process out links
                foreach (var sourceLink in sourceActivity.TargetLinks)
                {
                    Link copiedLink;
                    // TryCopyLink returns true only when the link's target has a copy, so the
                    // dictionary lookup below cannot miss.
                    if (TryCopyLink(sourceLink, out copiedLink))
                    {
                        copiedLink.SourceActivityId = copiedActivity.Id;
                        copiedLink.TargetActivityId = processedSourceActivities[sourceLink.TargetActivityId];
                        diagramUpdateManager.AddLinkDiagramElement(copiedLink, LinkType.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// Copies containers first, then simple elements, then activity elements; selection
        /// filtering applies only at the top-level source diagram, while nested container diagrams
        /// are copied whole through recursion.
        /// </summary>
        private void CopyWorkflowDiagramElements(WorkflowDiagram sourceDiagram, WorkflowDiagram targetDiagram)
        {
            // False when called recursively for a container's own diagram, so all of that
            // diagram's elements are copied.
            bool isSameDiagram = sourceDiagram.Id == context.SourceDiagram.Id;

            foreach (ContainerWorkflowDiagramElement sourceElement in sourceDiagram.GetContainerWorkflowDiagramElements())
            {
                if (isSameDiagram && context.SelectedSourceDiagramElements.Any(a => a.Id == sourceElement.Id) == false)
                {
                    continue;
                }

                CopyContainerWorkflowDiagramElement(sourceElement, targetDiagram);
            }

            foreach (WorkflowDiagramElement sourceElement in sourceDiagram.GetSimpleWorkflowDiagramElements())
            {
                if (isSameDiagram && context.SelectedSourceDiagramElements.Any(a => a.Id == sourceElement.Id) == false)
                {
                    continue;
                }
                // Elements already created when a container diagram was duplicated are not added a
                // second time.
                if (processedDiagramElements.TryGetValue(sourceElement.Id, out Guid unused) == false)
                {
                    CopyWorkflowDiagramElement(sourceElement, targetDiagram);
                }
            }

            foreach (ActivityWorkflowDiagramElement sourceElement in sourceDiagram.GetActivityWorkflowDiagramElements())
            {
                if (isSameDiagram && context.SelectedSourceDiagramElements.Any(a => a.Id == sourceElement.Id) == false)
                {
                    continue;
                }
                // Boundary activities of the top-level diagram are not pasted as standalone
                // elements; inside a copied container they are copied so the new container gets
                // its own start and end.
                if (isSameDiagram && (sourceElement.ActivityRef.Activity is StartContainerActivity ||
                                        sourceElement.ActivityRef.Activity is EndContainerActivity ||
                                        sourceElement.ActivityRef.Activity is StartEventActivity))
                {
                    continue;
                }

                ActivityWorkflowDiagramElement copiedElement;

                if (processedDiagramElements.TryGetValue(sourceElement.Id, out Guid diagramElementId) == false)
                {
                    copiedElement = CopyWorkflowDiagramElement(sourceElement, targetDiagram) as ActivityWorkflowDiagramElement;
                }
                else
                {
                    // Single throws if the mapped copy is not in the target diagram.
                    copiedElement = (ActivityWorkflowDiagramElement)targetDiagram.Elements.Single(el => el.Id == diagramElementId);
                }

                // CopyActivity reuses an existing copy, so an activity reached through several
                // elements is duplicated only once.
                copiedElement.ActivityRef.ToId = CopyActivity(sourceElement.ActivityRef.ToId);
            }
        }

        /// <summary>
        /// Copies the container's diagram first so the new element can reference the copied
        /// diagram's id.
        /// </summary>
        private void CopyContainerWorkflowDiagramElement(ContainerWorkflowDiagramElement sourceElement, WorkflowDiagram targetDiagram)
        {
            WorkflowDiagram copiedDiagram = CopyContainerWorkflowDiagram((ContainerWorkflowDiagram)sourceElement.DiagramRef.Diagram);
            ContainerWorkflowDiagramElement copiedElement = null;

            //Look for the diagram element in the processed ones
            if (processedDiagramElements.TryGetValue(sourceElement.Id, out Guid copiedContainerElementId))
            {
                copiedElement = (ContainerWorkflowDiagramElement)targetDiagram.Elements.Single(e => e.Id == copiedContainerElementId);
            }
            else
            {
                //Duplicate diagram element
                copiedElement = DuplicateContainerDiagramElement(context.EditedWorkflow, sourceElement);
                // A new container element gets a unique name derived from "<name> Copy".
                targetDiagram.Elements.Add(copiedElement);
            }

            processedContainers.Add(sourceElement.Id, copiedDiagram.Id);
            copiedElement.DiagramRef = new WorkflowDiagramReference(copiedDiagram.Id);
            FixDiagramElementGeometry(copiedElement, sourceElement);
        }

        /// <summary>
        /// Duplicates a container diagram, registers it in the edited workflow, fills it by
        /// recursion, and then points its start and end references at the copied activities.
        /// </summary>
        private WorkflowDiagram CopyContainerWorkflowDiagram(ContainerWorkflowDiagram sourceDiagram)
        {
            Dictionary<Guid, Guid> idMap = null;
            ContainerWorkflowDiagram copiedWorkflowDiagram = DuplicateContainerWorkflowDiagram(sourceDiagram, out idMap);

            // Only new keys are added, so an earlier mapping for the same source element wins.
            if (idMap != null)
            {
                foreach (var keyvalues in idMap)
                {
                    if (processedDiagramElements.ContainsKey(keyvalues.Key) == false)
                    {
                        processedDiagramElements.Add(keyvalues.Key, keyvalues.Value);
                    }
                }
            }

            context.EditedWorkflow.Diagrams.Add(copiedWorkflowDiagram);

            CopyWorkflowDiagramElements(sourceDiagram, copiedWorkflowDiagram);
            // Must run after the recursive copy, which is what creates the start and end activity
            // copies; the dictionary indexer throws KeyNotFoundException if either is missing.
            FixContainerWorkflowDiagram(sourceDiagram, copiedWorkflowDiagram);
            return copiedWorkflowDiagram;
        }

        /// <summary>
        /// Every element copied through here is added to the target diagram, and is passed to the
        /// helper when that diagram is the paste target.
        /// </summary>
        private WorkflowDiagramElement CopyWorkflowDiagramElement(WorkflowDiagramElement sourceElement, WorkflowDiagram targetDiagram)
        {
            WorkflowDiagramElement copiedElement = DuplicateDiagramElement(sourceElement);
            targetDiagram.Elements.Add(copiedElement);
            FixDiagramElementGeometry(copiedElement, sourceElement);
            return copiedElement;
        }

        /// <summary>
        /// Resolves the id against SourceWorkflow, not the edited workflow, since copies are taken
        /// from the source.
        /// </summary>
        private Guid CopyActivity(Guid activityId)
        {
            Activity sourceActivity = context
                .SourceWorkflow.Activities.FirstOrDefault(a => a.Id == activityId);

            return CopyActivity(sourceActivity);
        }

        private Guid CopyActivity(Activity sourceActivity)
        {
            // Returns the existing copy's id so repeated references map to a single duplicate.
            if (processedSourceActivities.ContainsKey(sourceActivity.Id))
            {
                return processedSourceActivities[sourceActivity.Id];
            }

            // The copy is named "<name> Copy", adjusted by GetNewActivityName against the edited
            // workflow.
            Activity copiedActivity = DuplicateActivity(sourceActivity, context.EditedWorkflow);
            context.EditedWorkflow.Activities.Add(copiedActivity);
            processedSourceActivities[sourceActivity.Id] = copiedActivity.Id;

            // Forms are duplicated only when both the copy and the source are form activities.
            if (copyForms)
            {
                if (copiedActivity is FormActivity copiedFormActivity)
                {
                    if (sourceActivity is FormActivity sourceFormActivity)
                    {
                        CopyFormActivity(sourceFormActivity, copiedFormActivity, context.EditedWorkflow);
                    }
                }
            }

            processedActivities.Add(sourceActivity, copiedActivity);

            return copiedActivity.Id;
        }

        /// <summary>
        /// Gives the copied form activity its own duplicate of the source form, named after the
        /// copied activity; nothing happens when the source has no form.
        /// </summary>
        private static void CopyFormActivity(FormActivity sourceFormActivity, FormActivity copiedFormActivity, Workflow editWorkflow)
        {
            if (sourceFormActivity.Form == null)
            {
                return;
            }

            Form duplicatedForm = (Form)new WorkflowElementDuplicator(sourceFormActivity.Form).Duplicate(copiedFormActivity.Name);
            editWorkflow.Forms.Add(duplicatedForm);
            copiedFormActivity.FormRef = new FormReference(duplicatedForm.Id);
        }

        /// <summary>
        /// For each branch link the source had, the copy gets a new link to the copied target, or a
        /// null reference when the link could not be copied.
        /// </summary>
        private void CopyIfElseActivity(IfElseActivity sourceIfElseActivity, IfElseActivity copiedIfElseActivity)
        {
            if (sourceIfElseActivity.IfTrueLink != null && sourceIfElseActivity.IfTrueLink.Link != null)
            {
                Link copiedLink;
                if (TryCopyLink(sourceIfElseActivity.IfTrueLink.Link, out copiedLink))
                {
                    copiedLink.SourceActivityId = copiedIfElseActivity.Id;
                    copiedLink.TargetActivityId = processedSourceActivities[sourceIfElseActivity.IfTrueLink.Link.TargetActivityId];

                    copiedIfElseActivity.IfTrueLink = new LinkReference(copiedLink.Id);
                    diagramUpdateManager.AddLinkDiagramElement(copiedLink, LinkType.Success);
                }
                else
                {
                    // Cleared so the copy does not keep a branch reference to a link that was not
                    // copied.
                    copiedIfElseActivity.IfTrueLink = null;
                }
            }

            if (sourceIfElseActivity.ElseLink != null && sourceIfElseActivity.ElseLink.Link != null)
            {
                Link copiedLink;
                if (TryCopyLink(sourceIfElseActivity.ElseLink.Link, out copiedLink))
                {
                    copiedLink.SourceActivityId = copiedIfElseActivity.Id;
                    copiedLink.TargetActivityId = processedSourceActivities[sourceIfElseActivity.ElseLink.Link.TargetActivityId];

                    copiedIfElseActivity.ElseLink = new LinkReference(copiedLink.Id);
                    diagramUpdateManager.AddLinkDiagramElement(copiedLink, LinkType.Failure);
                }
                else
                {
                    copiedIfElseActivity.ElseLink = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the copied split's condition list from the source conditions, pointing each
        /// condition's link at a copied link when one could be made.
        /// </summary>
        private void CopySplitActivity(SplitActivity sourceSplitActivity, SplitActivity copiedSplitActivity)
        {
            copiedSplitActivity.Conditions.Clear();
            foreach (SplitActivityCondition sourceCondition in sourceSplitActivity.Conditions)
            {
                SplitActivityCondition copiedCondition = (SplitActivityCondition)new WorkflowElementDuplicator(sourceCondition).Duplicate(string.Empty);
                
                Link copiedLink;
                // A condition whose link cannot be copied is still added to the copy's list.
                if (sourceCondition.LinkRef != null && sourceCondition.LinkRef.Link != null && TryCopyLink(sourceCondition.LinkRef.Link, out copiedLink))
                {
                    copiedLink.SourceActivityId = copiedSplitActivity.Id;
                    copiedLink.TargetActivityId = processedSourceActivities[sourceCondition.LinkRef.Link.TargetActivityId];

                    copiedCondition.LinkRef = new LinkReference(copiedLink.Id);
                    diagramUpdateManager.AddLinkDiagramElement(copiedLink, LinkType.Normal);
                }

                copiedSplitActivity.Conditions.Add(copiedCondition);
            }
        }

        /// <summary>
        /// Duplicates a link into the edited workflow only when its target activity has been copied
        /// and it is not an unselected link leaving a selected activity. The caller sets the copy's
        /// source and target ids afterwards.
        /// </summary>
        private bool TryCopyLink(Link sourceLink, out Link copiedLink)
        {
            copiedLink = null;
            if (sourceLink.TargetActivityId != Guid.Empty && processedSourceActivities.ContainsKey(sourceLink.TargetActivityId))
            {
                // Example: with activities A and B selected and link A→B not selected, the link is
                // not copied; links from activities outside the selection, such as ones inside a
                // copied container, pass this check.
                if (context.SourceActivities.Contains(sourceLink.SourceActivity, WorkflowElementComparer<Activity>.Default)
                    && context.SourceLinks.Contains(sourceLink, WorkflowElementComparer<Link>.Default) == false)
                {
                    return false;
                }
                copiedLink = DuplicateLink(sourceLink);
                processedSourceLinks[sourceLink.Id] = copiedLink.Id;
                context.EditedWorkflow.Links.Add(copiedLink);

                // The link's existing diagram element is looked up in the edited workflow by the
                // source link id, duplicated, and bound to the new link.
                LinkWorkflowDiagramElement linkDiagramElement = context.EditedWorkflow.DiagramManager.LookupDiagramElementByLink(sourceLink.Id);
                if (linkDiagramElement != null)
                {
                    //Duplicate and add to the diagram
                    LinkWorkflowDiagramElement copiedElement = (LinkWorkflowDiagramElement)DuplicateDiagramElement(linkDiagramElement);
                    copiedElement.LinkRef.ToId = copiedLink.Id;
                    context.EditedWorkflow.Diagram.Elements.Add(copiedElement); ;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Points each copied compensatable activity at the copy of its compensating activity, or
        /// clears the reference when that activity was not copied.
        /// </summary>
        private void FixCompensatableActivities()
        {
            foreach (var pair in processedActivities)
            {
                //pair.Key: original version
                //pair.Value: copied version
                ICompensatableActivity sourceCompensatable = pair.Key as ICompensatableActivity;

                if (sourceCompensatable == null)
                {
                    continue;
                }

                if (sourceCompensatable.CompensatingActivity == null || sourceCompensatable.CompensatingActivity.Activity == null)
                {
                    continue;
                }

                ICompensatableActivity compensatableCopied = pair.Value as ICompensatableActivity;
                Activity copiedCompensatingActivity;
                // Lookup is keyed by the source Activity object, matching the keys CopyActivity
                // added to processedActivities.
                if (processedActivities.TryGetValue(sourceCompensatable.CompensatingActivity.Activity, out copiedCompensatingActivity))
                {
                    compensatableCopied.CompensatingActivity.ToId = copiedCompensatingActivity.Id;
                }
                else
                {
                    compensatableCopied.CompensatingActivity = null;
                }
            }
        }

        /// <summary>
        /// Only elements placed directly into the paste target are positioned and reported;
        /// elements inside copied container diagrams are not passed to the helper here.
        /// </summary>
        private void FixDiagramElementGeometry(WorkflowDiagramElement copiedElement, WorkflowDiagramElement sourceElement)
        {
            if (copiedElement.Diagram.Id == context.TargetDiagramId)
            {
                diagramUpdateManager.AddWorkflowDiagramElement(sourceElement, copiedElement);
            }
        }

        private void FixContainerWorkflowDiagram(ContainerWorkflowDiagram sourceDiagram, ContainerWorkflowDiagram targetDiagram)
        {
            targetDiagram.StartEventActivity =
                new ActivityReference(processedSourceActivities[sourceDiagram.StartEventActivity.ToId]);
            targetDiagram.EndEventActivity =
                new ActivityReference(processedSourceActivities[sourceDiagram.EndEventActivity.ToId]);
        }
        
        /// <summary>
        /// Builds a unique "&lt;name&gt; Copy" name in the edited workflow and duplicates the
        /// activity under it; cloneTables is passed through to the duplicator.
        /// </summary>
        private static Activity DuplicateActivity(Activity sourceActivity, Workflow editWorkflow, bool cloneTables)
        {
            WorkflowElementDuplicator duplicator = new WorkflowElementDuplicator(sourceActivity);
            string copiedActivityName = WfUtil.GetNewActivityName(editWorkflow, $"{sourceActivity.Name} Copy");
            return (duplicator.Duplicate(copiedActivityName, cloneTables) as Activity);
        }

        /// <summary>
        /// Tables are cloned only for DataBoundActivity instances.
        /// </summary>
        private static Activity DuplicateActivity(Activity sourceActivity, Workflow editWorkflow)
        {
            bool cloneTables = true;

            if (!(sourceActivity is DataBoundActivity))
            {
                cloneTables = false;
            }

            return DuplicateActivity(sourceActivity, editWorkflow, cloneTables);
        }

        private static Link DuplicateLink(Link sourceLink) => new WorkflowElementDuplicator(sourceLink).Duplicate(string.Empty, false) as Link;

        private static ContainerWorkflowDiagram DuplicateContainerWorkflowDiagram(WorkflowDiagram sourceWorkflowDiagram, out Dictionary<Guid, Guid> idMap) => new WorkflowElementDuplicator(sourceWorkflowDiagram).Duplicate(string.Empty, false, out idMap) as ContainerWorkflowDiagram;

        private static WorkflowDiagramElement DuplicateDiagramElement(WorkflowDiagramElement sourceElement) => new WorkflowElementDuplicator(sourceElement).Duplicate(string.Empty, false) as WorkflowDiagramElement;

        /// <summary>
        /// Like DuplicateDiagramElement but gives the container a unique "&lt;name&gt; Copy" name
        /// in the edited workflow.
        /// </summary>
        private static ContainerWorkflowDiagramElement DuplicateContainerDiagramElement(Workflow editWorkflow, ContainerWorkflowDiagramElement sourceElement)
        {
            WorkflowElementDuplicator duplicator = new WorkflowElementDuplicator(sourceElement);
            var copiedContainerDiagramElementName = WfUtil.GetNewContainerWorkflowDiagramElementName(editWorkflow, $"{sourceElement.Name} Copy");
            return duplicator.Duplicate(copiedContainerDiagramElementName, false) as ContainerWorkflowDiagramElement;
        }

        /// <summary>
        /// Computes paste positions from the selection's layout and accumulates placed elements and
        /// links until CreateDiagramProxy turns them into proxies.
        /// </summary>
        private class WorkflowDiagramUpdateManagerProxyHelper
        {
            #region Privates

            /// <summary>
            /// Paste position for the anchor element, already shifted so that no element lands left
            /// of or above the anchor point.
            /// </summary>
            private int x;
            private int y;
            /// <summary>
            /// Coordinates of the anchor element; every other pasted element keeps its offset from
            /// this point.
            /// </summary>
            private int mininumX;
            private int minimumY;
            /// <summary>
            /// Id of the selected element with the smallest X+Y sum, which is placed exactly at (x,
            /// y).
            /// </summary>
            private Guid anchorDiagramElementId;
            private WorkflowDiagramUpdateContext context;
            private List<WorkflowDiagramElement> diagramElements;
            private List<Pair<Link, LinkType>> links;

            #endregion

            #region Constructors

            internal WorkflowDiagramUpdateManagerProxyHelper(int anchorX, int anchorY, WorkflowDiagramUpdateContext context)
            {
                this.context = context;
                this.diagramElements = new List<WorkflowDiagramElement>();
                this.links = new List<Pair<Link, LinkType>>();
                InitializeGeometry(anchorX, anchorY);
            }

            #endregion

            /// <summary>
            /// Finds the selection's minimum X and Y and its anchor element, then shifts the paste
            /// point by how far the anchor sits right of or below those minimums. Example: elements
            /// at (100,50) and (40,200) give anchor (100,50), minimums (40,50) and x = anchorX+60,
            /// y = anchorY, so the second element lands at (anchorX, anchorY+150).
            /// </summary>
            private void InitializeGeometry(int x, int y)
            {
                int upperLeftDistance = int.MaxValue;
                int selectedMinimumX = int.MaxValue;
                int selectedMinimumY = int.MaxValue;
                int minimumX = int.MaxValue;
                int minimumY = int.MaxValue;

                foreach (WorkflowDiagramElement diagramElement in context.SelectedSourceDiagramElements)
                {
                    if (diagramElement.PointX < minimumX)
                    {
                        minimumX = diagramElement.PointX;
                    }
                    if (diagramElement.PointY < minimumY)
                    {
                        minimumY = diagramElement.PointY;
                    }
                    // Strict comparison keeps the first element on ties; with an empty selection
                    // the anchor id stays Guid.Empty and x, y equal the given anchor.
                    if ((diagramElement.PointX + diagramElement.PointY) < upperLeftDistance)
                    {
                        upperLeftDistance = diagramElement.PointX + diagramElement.PointY;
                        selectedMinimumX = diagramElement.PointX;
                        selectedMinimumY = diagramElement.PointY;
                        anchorDiagramElementId = diagramElement.Id;
                    }
                }

                // minimumX is never greater than selectedMinimumX, so this adds their distance
                // whenever they differ.
                this.x = (minimumX - selectedMinimumX) < 0 ? x + Math.Abs(minimumX - selectedMinimumX) : x;
                this.y = (minimumY - selectedMinimumY) < 0 ? y + Math.Abs(minimumY - selectedMinimumY) : y;

                this.minimumY = selectedMinimumY;
                mininumX = selectedMinimumX;
            }

            /// <summary>
            /// Copies size and color; elements from the top-level source diagram are laid out
            /// relative to the anchor and queued for the proxy, while others keep their original
            /// coordinates.
            /// </summary>
            internal void AddWorkflowDiagramElement(WorkflowDiagramElement sourceElement, WorkflowDiagramElement copiedElement)
            {
                copiedElement.Height = sourceElement.Height;
                copiedElement.Width = sourceElement.Width;
                copiedElement.Color = sourceElement.Color;

                if (sourceElement.Diagram.Id == context.SourceDiagram.Id || copiedElement.Id == sourceElement.Id)
                {
                    if (sourceElement.Id == this.anchorDiagramElementId)
                    {
                        copiedElement.PointX = x;
                        copiedElement.PointY = y;
                    }
                    else
                    {
                        // Preserves each element's offset from the anchor; for the anchor itself
                        // this gives the same result as the branch above.
                        copiedElement.PointX = this.x + (sourceElement.PointX - this.mininumX);
                        copiedElement.PointY = this.y + (sourceElement.PointY - this.minimumY);
                    }

                    diagramElements.Add(copiedElement);
                }
                else
                {
                    // Elements of nested diagrams keep their coordinates and are not added to the
                    // proxy list.
                    copiedElement.PointX = sourceElement.PointX;
                    copiedElement.PointY = sourceElement.PointY;
                }
            }

            internal void AddLinkDiagramElement(Link copiedLink, LinkType linkType)
            {
                links.Add(new Pair<Link, LinkType>(copiedLink, linkType));
            }

            internal void RemoveLinkDiagramElement()
            {
            }

            internal void RemoveWorkflowDiagramElement(WorkflowDiagramElement diagramElement, Guid diagramId)
            {
            }

            /// <summary>
            /// Builds proxies for queued elements and links; links touching a container's internal
            /// start or end activity are redirected to the container element so they attach to it
            /// on the diagram.
            /// </summary>
            internal MultipleWorkflowDiagramElementsProxy CreateDiagramProxy()
            {
                var diagramElementsProxies = new List<WorkflowDiagramElementProxy>();
                var linkElementsProxies = new List<LinkWorkflowDiagramElementProxy>();
                var containers = new Dictionary<Guid, Guid>();

                for (int i = 0; i < diagramElements.Count; i++)
                {
                    WorkflowDiagramElementProxy proxy = null;

                    switch (diagramElements[i].Type)
                    {
                        case WorkflowDiagramElementType.Activity:
                            proxy = CreateActivityWorkflowDiagramElementProxy((ActivityWorkflowDiagramElement)diagramElements[i]);
                            break;
                        
                        case WorkflowDiagramElementType.Comment:
                            proxy = new CommentWorkflowDiagramElementProxy((CommentWorkflowDiagramElement)diagramElements[i]);
                            break;

                        case WorkflowDiagramElementType.Swimlane:
                            proxy = new SwimlaneWorkflowDiagramElementProxy((SwimlaneWorkflowDiagramElement)diagramElements[i]);
                            break;

                        case WorkflowDiagramElementType.Label:
                            proxy = new LabelWorkflowDiagramElementProxy((LabelWorkflowDiagramElement)diagramElements[i]);
                            break;

                        case WorkflowDiagramElementType.Container:
                            ContainerWorkflowDiagramElement containerElement = (ContainerWorkflowDiagramElement)diagramElements[i];
                            ContainerWorkflowDiagram containerDiagram = (ContainerWorkflowDiagram)containerElement.DiagramRef.Diagram;

                            // Add throws if two queued containers share a start or end activity
                            // id.
                            containers.Add(containerDiagram.StartEventActivity.ToId, containerElement.Id);
                            containers.Add(containerDiagram.EndEventActivity.ToId, containerElement.Id);

                            proxy = new ContainerWorkflowDiagramElementProxy((ContainerWorkflowDiagramElement)diagramElements[i]);
                            break;
                    }

                    // Element types not handled by the switch produce no proxy and are left out.
                    if (proxy != null)
                    {
                        proxy.HtmlColor = GetHtmlColor(diagramElements[i].Color);
                        diagramElementsProxies.Add(proxy);
                    }
                }

                foreach (Pair<Link, LinkType> linkPair in links)
                {
                    Guid targetActivity = linkPair.First.TargetActivityId;
                    Guid sourceActivity = linkPair.First.SourceActivityId;

                    // A link into a StartContainerActivity of a pasted container is shown as
                    // ending on the container element itself.
                    if (linkPair.First.TargetActivity is StartContainerActivity && containers.ContainsKey(linkPair.First.TargetActivityId))
                    {
                        targetActivity = containers[linkPair.First.TargetActivityId];
                    }

                    if (linkPair.First.SourceActivity is EndContainerActivity && containers.ContainsKey(linkPair.First.SourceActivityId))
                    {
                        sourceActivity = containers[linkPair.First.SourceActivityId];
                    }
                    LinkWorkflowDiagramElement linkDiagramElement = context.EditedWorkflow.DiagramManager.LookupDiagramElementByLink(linkPair.First);
                    // Ids are passed as upper-case strings; example: a Guid formatted as "1a2b…"
                    // becomes "1A2B…".
                    linkElementsProxies.Add(new LinkWorkflowDiagramElementProxy(sourceActivity.ToString().ToUpper(), targetActivity.ToString().ToUpper(), 
                                                                                linkPair.First.Id.ToString().ToUpper(), linkPair.Second, linkDiagramElement, false));
                }

                return new MultipleWorkflowDiagramElementsProxy(diagramElementsProxies, linkElementsProxies, context.TargetDiagramId);
            }

            #region Privates

            /// <summary>
            /// If looking up the image attribute throws InvalidOperationException, the proxy is
            /// created with an empty image string instead.
            /// </summary>
            private static ActivityWorkflowDiagramElementProxy CreateActivityWorkflowDiagramElementProxy(ActivityWorkflowDiagramElement diagramElement)
            {
                ActivityImageAttribute imageAttribute = null;

                try
                {
                    imageAttribute = WfUtil.GetActivityImageAttribute(diagramElement.ActivityRef.Activity);
                }
                catch (InvalidOperationException)
                {
                }

                string imageData = (imageAttribute != null) ? imageAttribute.GetImage(diagramElement.ActivityRef.Activity) : string.Empty;
                return new ActivityWorkflowDiagramElementProxy(diagramElement, diagramElement.ActivityRef.Activity.GetType(), imageData);
            }

            /// <summary>
            /// ColorTranslator.ToHtml returns a color name for named colors and a "#RRGGBB" string
            /// otherwise.
            /// </summary>
            private static string GetHtmlColor(Color color) => System.Drawing.ColorTranslator.ToHtml(color);

            #endregion
        }
    }
}

/*
 * Resolves the diagrams and diagram elements of one workflow by the id of the activity, link or
 * nested diagram they show. Each element lookup first tries a per-kind cache dictionary, which is
 * created the first time its Register method accepts an element. When the cache is absent or lacks
 * the id, the lookup falls back to scanning every element of every diagram. Register and
 * Unregister keep the caches in step, but only for elements whose Context equals the workflow's
 * Context, so elements from another context are found only by scanning.
 */
namespace SelleZo.Sequence
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.ComponentModel.Design;
    using SelleZo.Sequence.Diagrams;
    using SelleZo.Sequence.Internal;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;
    using System.Threading;
    using SelleZo.Sequence.Services;

    public sealed class WorkflowDiagramManager
    {
        private readonly Workflow workflow;

        /// <summary>
        /// Keyed by the referenced activity id (ActivityRef.ToId), not by the element's own Id;
        /// null until RegisterActivity first accepts an element.
        /// </summary>
        private Dictionary<Guid, ActivityWorkflowDiagramElement> activityToDiagramElementMap;
        /// <summary>
        /// Keyed by the referenced link id (LinkRef.ToId); null until RegisterLink first accepts an
        /// element.
        /// </summary>
        private Dictionary<Guid, LinkWorkflowDiagramElement> linkToDiagramElementMap;
        /// <summary>
        /// Keyed by the id of the nested diagram a container element points to through DiagramRef.
        /// </summary>
        private Dictionary<Guid, ContainerWorkflowDiagramElement> diagramToContainerDiagramElementMap;

        internal WorkflowDiagramManager(Workflow workflow)
        {
            this.workflow = workflow;
        }

        public WorkflowDiagram PrimaryDiagram
        {
            get
            {
                // Null when no diagram has Type Primary; if several do, the first in collection
                // order is returned.
                return workflow.Diagrams.FirstOrDefault(d => d.Type == WorkflowDiagramType.Primary);
            }
        }

        public WorkflowDiagramCollection Diagrams
        {
            get { return workflow.Diagrams; }
        }

        public WorkflowDiagram LookupDiagram(Guid diagramId)
        {
            // After the empty-id guard, the collection's Guid indexer answers from its id map or
            // by a scan, and yields null for an unknown id.
            Guard.ArgumentNotEmpty("diagramId", diagramId);

            return workflow.Diagrams[diagramId];
        }

        public WorkflowDiagram LookupDiagramByActivity(Guid activityId)
        {
            Guard.ArgumentNotEmpty("activityId", activityId);

            // Goes through the activity's diagram element, so an activity with no element on any
            // diagram gives null.
            var ade = LookupDiagramElementByActivity(activityId);
            if (ade != null)
            {
                return ade.Diagram;
            }

            return null;
        }

        public WorkflowDiagram LookupDiagramByActivity(Activity activity)
        {
            Guard.ArgumentNotNull("activity", activity);

            return LookupDiagramByActivity(activity.Id);
        }

        public ActivityWorkflowDiagramElement LookupDiagramElementByActivity(Activity activity)
        {
            Guard.ArgumentNotNull("activity", activity);

            return LookupDiagramElementByActivity(activity.Id);
        }

        public LinkWorkflowDiagramElement LookupDiagramElementByLink(Link link)
        {
            Guard.ArgumentNotNull("link", link);

            return LookupDiagramElementByLink(link.Id);
        }

        public ActivityWorkflowDiagramElement LookupDiagramElementByActivity(Guid activityId)
        {
            Guard.ArgumentNotEmpty("activityId", activityId);

            // A cache miss is not final: it falls through to the scan below, which also finds
            // elements that were never cached, such as those from another context.
            if (activityToDiagramElementMap != null)
            {
                ActivityWorkflowDiagramElement ade = null;
                if (activityToDiagramElementMap.TryGetValue(activityId, out ade))
                {
                    return ade;
                }
            }

            // If several elements show the same activity, the first one in diagram order, then
            // element order, is returned.
            return workflow.Diagrams.SelectMany(d => d.Elements)
                              .OfType<ActivityWorkflowDiagramElement>()
                              .FirstOrDefault(e => e.ActivityRef.ToId == activityId);
        }

        public LinkWorkflowDiagramElement LookupDiagramElementByLink(Guid linkId)
        {
            Guard.ArgumentNotEmpty("linkId", linkId);

            // Same two-step lookup as for activities: cache first, then a full scan of all
            // diagrams.
            if (linkToDiagramElementMap != null)
            {
                LinkWorkflowDiagramElement lde = null;
                if (linkToDiagramElementMap.TryGetValue(linkId, out lde))
                {
                    return lde;
                }
            }

            return workflow.Diagrams.SelectMany(d => d.Elements)
                              .OfType<LinkWorkflowDiagramElement>()
                              .FirstOrDefault(e => e.LinkRef.ToId == linkId);
        }

        internal ContainerWorkflowDiagramElement LookupContainerElementByDiagram(WorkflowDiagram diagram)
        {
            Guard.ArgumentNotNull("diagram", diagram);

            return LookupContainerElementByDiagram(diagram.Id);
        }

        /// <summary>
        /// Finds the container element whose DiagramRef targets the given diagram, which is how a
        /// nested diagram reaches the element that holds it.
        /// </summary>
        internal ContainerWorkflowDiagramElement LookupContainerElementByDiagram(Guid diagramId)
        {
            Guard.ArgumentNotEmpty("diagramId", diagramId);

            if (diagramToContainerDiagramElementMap != null)
            {
                ContainerWorkflowDiagramElement cde;
                if (diagramToContainerDiagramElementMap.TryGetValue(diagramId, out cde))
                {
                    return cde;
                }
            }

            return workflow.Diagrams.SelectMany(d => d.Elements)
                              .OfType<ContainerWorkflowDiagramElement>()
                              .FirstOrDefault(e => e.DiagramRef.ToId == diagramId);
        }

        internal void RegisterActivity(ActivityWorkflowDiagramElement element)
        {
            // Elements with an empty activity id, or from a different context than the workflow,
            // are skipped. Registering the same activity id again replaces the earlier element.
            if (element.ActivityRef.ToId != Guid.Empty && workflow.Context == element.Context)
            {
                if (activityToDiagramElementMap == null)
                {
                    // CompareExchange installs the new dictionary only while the field is still
                    // null, so a dictionary that is already in place is kept.
                    Interlocked.CompareExchange(
                        ref activityToDiagramElementMap,
                        new Dictionary<Guid, ActivityWorkflowDiagramElement>(),
                        null);
                }

                // Indexer assignment overwrites an existing key instead of throwing on a
                // duplicate.
                activityToDiagramElementMap[element.ActivityRef.ToId] = element;
            }
        }

        internal void RegisterLink(LinkWorkflowDiagramElement element)
        {
            // Same filter as RegisterActivity: an empty link id or a foreign context leaves the
            // cache untouched.
            if (element.LinkRef.ToId != Guid.Empty && workflow.Context == element.Context)
            {
                if (linkToDiagramElementMap == null)
                {
                    Interlocked.CompareExchange(
                        ref linkToDiagramElementMap,
                        new Dictionary<Guid, LinkWorkflowDiagramElement>(),
                        null);
                }

                linkToDiagramElementMap[element.LinkRef.ToId] = element;
            }
        }

        /// <summary>
        /// Unlike the activity and link variants, this tolerates a null DiagramRef; the last
        /// container registered for a diagram id wins.
        /// </summary>
        internal void RegisterContainer(ContainerWorkflowDiagramElement element)
        {
            // A null DiagramRef is treated like an empty id, so the element is not cached.
            if ((element.DiagramRef?.ToId ?? Guid.Empty) != Guid.Empty && workflow.Context == element.Context)
            {
                if (diagramToContainerDiagramElementMap == null)
                {
                    Interlocked.CompareExchange(
                        ref diagramToContainerDiagramElementMap,
                        new Dictionary<Guid, ContainerWorkflowDiagramElement>(),
                        null);
                }

                diagramToContainerDiagramElementMap[element.DiagramRef.ToId] = element;
            }
        }

        internal void UnregisterActivity(ActivityWorkflowDiagramElement element)
        {
            // Removes the entry under the element's referenced activity id; Dictionary.Remove on
            // an absent key has no effect.
            if (activityToDiagramElementMap != null && workflow.Context == element.Context)
            {
                activityToDiagramElementMap.Remove(element.ActivityRef.ToId);
            }
        }

        internal void UnregisterLink(LinkWorkflowDiagramElement element)
        {
            if (workflow.Context == element.Context && linkToDiagramElementMap != null)
            {
                linkToDiagramElementMap.Remove(element.LinkRef.ToId);
            }
        }

        internal void UnregisterContainer(ContainerWorkflowDiagramElement element)
        {
            // Uses the same null-tolerant id check as RegisterContainer, so a container without a
            // diagram reference is ignored here as well.
            if ((element.DiagramRef?.ToId ?? Guid.Empty) != Guid.Empty && workflow.Context == element.Context &&
                diagramToContainerDiagramElementMap != null)
            {
                diagramToContainerDiagramElementMap.Remove(element.DiagramRef.ToId);
            }
        }
    }
}

/*
 * Provides the id-indexed collections of diagrams, diagram elements and workflows. Each public
 * collection wraps an inner Collection<T> whose insert, replace, remove and clear overrides keep
 * an id-to-item dictionary in step, so the Guid indexers answer from that dictionary. When the
 * owner's context is not a WorkflowDefinitionContext, no dictionary is made and the indexers scan
 * the list instead. Persisted items are loaded by creating an empty inner collection and handing
 * it to the IWorkflowDefinitionLoadService from the owner's context provider to fill. The
 * diagram-element collection also gives positions to unplaced activity and swimlane elements, and
 * skips activity or link elements a diagram already shows.
 */
namespace SelleZo.Sequence
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using SelleZo.Sequence.Diagrams;
    using SelleZo.Sequence.Internal;
    using System.Collections.ObjectModel;
    using SelleZo.Sequence.Runtime;

    [Serializable]
    public sealed class WorkflowDiagramCollection : WorkflowElementCollection<WorkflowDiagram>, IPersistedWorkflowElementCollection
    {
        public WorkflowDiagramCollection(string qualifiedName, Workflow owner)
            : base(qualifiedName, owner) { }

        internal WorkflowDiagramCollection(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// The cast relies on Items being the inner collection built by CreateItemsCollection; an
        /// unknown id yields null.
        /// </summary>
        public WorkflowDiagram this[Guid diagramId] { get { return ((WorkflowDiagramInternalCollection) Items)[diagramId]; } }

        protected override ICollection<WorkflowDiagram> CreateItemsCollection()
        {
            return new WorkflowDiagramInternalCollection((Workflow) Owner);
        }

        protected override ICollection<WorkflowDiagram> LoadPersistedItems()
        {
            var diagrams = CreateItemsCollection();
            // The loader fills the collection it is given, so each insert runs through the inner
            // overrides and the id map fills as items arrive.
            Owner.Context.Provider.GetService<IWorkflowDefinitionLoadService>().LoadWorkflowDiagrams((Workflow) Owner, diagrams);
            return diagrams;
        }

        [Serializable]
        private class WorkflowDiagramInternalCollection : Collection<WorkflowDiagram>
        {
            /// <summary>
            /// Null when the owner is missing or is not in a definition context; every member
            /// checks it before use.
            /// </summary>
            private IDictionary<Guid, WorkflowDiagram> idToDiagramMap;

            public WorkflowDiagramInternalCollection(Workflow owner)
            {
                // A collection being deserialized (a diagram element cloned into an edit context)
                // has no owner yet; it then keeps no map and looks its diagrams up by scanning.
                if (owner?.Context is WorkflowDefinitionContext)
                {
                    idToDiagramMap = new Dictionary<Guid, WorkflowDiagram>();
                }
            }

            internal WorkflowDiagram this[Guid id]
            {
                get
                {
                    // Without a map, the first item with a matching Id wins; with a map, the last
                    // one inserted under that Id wins, because UpdateMap overwrites.
                    WorkflowDiagram diagram = null;

                    if (idToDiagramMap != null)
                    {
                        idToDiagramMap.TryGetValue(id, out diagram);
                    }
                    else
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            if (this[i].Id == id)
                            {
                                diagram = this[i];
                                break;
                            }
                        }
                    }

                    return diagram;
                }
            }

            protected override void InsertItem(int index, WorkflowDiagram item)
            {
                // The base list is changed first, then the map; replacements in SetItem take the
                // same path.
                base.InsertItem(index, item);

                UpdateMap(item);
            }

            protected override void SetItem(int index, WorkflowDiagram item)
            {
                base.SetItem(index, item);

                UpdateMap(item);
            }

            protected override void RemoveItem(int index)
            {
                // The item is read before the base removal, because afterwards the index points at
                // a different item or is out of range.
                var diagram = this[index];

                if (idToDiagramMap != null)
                {
                    idToDiagramMap.Remove(diagram.Id);
                }

                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                base.ClearItems();

                if (idToDiagramMap != null)
                {
                    idToDiagramMap.Clear();
                }
            }

            private void UpdateMap(WorkflowDiagram item)
            {
                if (idToDiagramMap != null)
                {
                    idToDiagramMap[item.Id] = item;
                }
            }
        }
    }

    [Serializable]
    public sealed class WorkflowDiagramElementCollection : WorkflowElementCollection<WorkflowDiagramElement>, IPersistedWorkflowElementCollection
    {
        /// <summary>
        /// X used for every auto-placed activity element, and the vertical gap added below the
        /// lowest element already present.
        /// </summary>
        public static readonly int DefaultPointX = 266;
        public static readonly int DefaultPointYDelta = 133;

        public WorkflowDiagramElementCollection(string qualifiedName, WorkflowDiagram owner)
            : base(qualifiedName, owner) { }

        internal WorkflowDiagramElementCollection(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public WorkflowDiagramElement this[Guid elementId] { get { return ((WorkflowDiagramElementInternalCollection) Items)[elementId]; } }

        private WorkflowDiagram Diagram
        {
            get { return (WorkflowDiagram) Owner; }
        }

        internal void AddActivityDiagramElement(ActivityWorkflowDiagramElement diagramElement)
        {
            // Matching is on the referenced activity id, not the element's own Id; the passed
            // element is then simply not added, and the method does not signal this.
            if (this.OfType<ActivityWorkflowDiagramElement>().FirstOrDefault(de => de.ActivityRef.ToId == diagramElement.ActivityRef.ToId) != null)
            {
                /*
                 * avoid adding an activity twice on the same diagram.
                 * (this was giving troubles when importing activities in an already existing canvas e.g. importing activities in an Orchestration)
                 */
                return;
            }

            // Only an element at exactly (0,0) counts as unplaced. An empty collection gives (266,
            // 7); if the largest PointY among all elements, of any kind, is 140, the new element
            // goes to (266, 273).
            if (diagramElement.PointX == 0 && diagramElement.PointY == 0)
            {
                diagramElement.PointX = DefaultPointX;
                diagramElement.PointY = this.Count == 0 ? 7 : this.Max(de => de.PointY) + DefaultPointYDelta;
            }

            Add(diagramElement);
        }

        internal void AddLinkDiagramElement(LinkWorkflowDiagramElement diagramElement)
        {
            // As with activities, a second element for the same link id is dropped without notice.
            if (this.OfType<LinkWorkflowDiagramElement>().FirstOrDefault(de => de.LinkRef.ToId == diagramElement.LinkRef.ToId) != null)
            {
                /*
                 * avoid adding a link twice on the same diagram.
                 * (this was giving troubles when importing activities and links in an already existing canvas)
                 */
                return;
            }

            Add(diagramElement);
        }

        internal void RemoveActivityDiagramElement(ActivityWorkflowDiagramElement diagramElement)
        {
            Remove(diagramElement);
        }

        internal void AddSwimlaneDiagramElement(SwimlaneWorkflowDiagramElement diagramElement)
        {
            // A zero width or zero height is defaulted on its own, to 768 and 160 respectively,
            // before placement.
            if (diagramElement.Width == 0)
            {
                diagramElement.Width = 768;
            }

            if (diagramElement.Height == 0)
            {
                diagramElement.Height = 160;
            }

            if (diagramElement.PointX == 0 && diagramElement.PointY == 0)
            {
                int X = 0;

                // The first element in an empty diagram is placed at the origin.
                if (this.Count == 0)
                {
                    diagramElement.PointY = 0;
                    diagramElement.PointX = X;
                }
                else
                {
                    // Starts halfway down the bottom edge of the lowest element of any kind. For
                    // elements spanning y 0 to 160 and 200 to 360, maxY is 360, so the first try
                    // is (0, 180).
                    var maxY = this.Max(de => de.PointY + de.Height);
                    int Y = maxY / 2;

                    // The loop steps diagonally by 30 in each axis while a swimlane already has
                    // exactly that corner, for example from (0, 180) to (30, 210); overlap with
                    // other elements is not considered.
                    for (
                        ;
                        this.OfType<SwimlaneWorkflowDiagramElement>().Any(e => e.PointX == X && e.PointY == Y);
                        X += 30, Y += 30) ;

                    diagramElement.PointX = X;
                    diagramElement.PointY = Y;
                }
            }

            Add(diagramElement);
        }

        internal void RemoveSwimlaneDiagramElement(SwimlaneWorkflowDiagramElement diagramElement)
        {
            Remove(diagramElement);
        }

        protected override ICollection<WorkflowDiagramElement> CreateItemsCollection()
        {
            // Passing the owning diagram lets the inner collection check the owner's context when
            // deciding whether to keep an id map.
            return new WorkflowDiagramElementInternalCollection(Diagram);
        }

        protected override ICollection<WorkflowDiagramElement> LoadPersistedItems()
        {
            var diagramElements = CreateItemsCollection();
            Owner.Context.Provider.GetService<IWorkflowDefinitionLoadService>().LoadWorkflowDiagramElements(Diagram, diagramElements);
            return diagramElements;
        }

        [Serializable]
        private class WorkflowDiagramElementInternalCollection : Collection<WorkflowDiagramElement>
        {
            /// <summary>
            /// Follows the same map rules as the diagrams' inner collection: the map exists only in
            /// a definition context, is overwritten on insert or replace, and is cleaned on remove
            /// and clear.
            /// </summary>
            private IDictionary<Guid, WorkflowDiagramElement> idToElementMap;

            public WorkflowDiagramElementInternalCollection(WorkflowDiagram owner)
            {
                // A collection being deserialized (a diagram element cloned into an edit context)
                // has no owner yet; it then keeps no map and looks its elements up by scanning.
                if (owner?.Context is WorkflowDefinitionContext)
                {
                    idToElementMap = new Dictionary<Guid, WorkflowDiagramElement>();
                }
            }

            internal WorkflowDiagramElement this[Guid id]
            {
                get
                {
                    WorkflowDiagramElement element = null;

                    if (idToElementMap != null)
                    {
                        idToElementMap.TryGetValue(id, out element);
                    }
                    else
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            if (this[i].Id == id)
                            {
                                element = this[i];
                                break;
                            }
                        }
                    }

                    return element;
                }
            }

            protected override void InsertItem(int index, WorkflowDiagramElement item)
            {
                base.InsertItem(index, item);

                UpdateMap(item);
            }

            protected override void SetItem(int index, WorkflowDiagramElement item)
            {
                base.SetItem(index, item);

                UpdateMap(item);
            }

            protected override void RemoveItem(int index)
            {
                // Read before the base removal so that the removed element's Id can still be
                // dropped from the map.
                var element = this[index];

                if (idToElementMap != null)
                {
                    idToElementMap.Remove(element.Id);
                }

                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                base.ClearItems();

                if (idToElementMap != null)
                {
                    idToElementMap.Clear();
                }
            }

            private void UpdateMap(WorkflowDiagramElement item)
            {
                if (idToElementMap != null)
                {
                    idToElementMap[item.Id] = item;
                }
            }
        }
    }

    [Serializable]
    public sealed class WorkflowCollection : WorkflowElementCollection<Workflow>, IPersistedWorkflowElementCollection
    {
        public WorkflowCollection(string qualifiedName, WorkflowSpace owner)
            : base(qualifiedName, owner) { }

        internal WorkflowCollection(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public Workflow this[Guid workflowId] { get { return ((WorkflowInternalCollection) Items)[workflowId]; } }

        protected override void AddItem(Workflow item)
        {
            base.AddItem(item);

            // After the base add, a count of 1 means this is the first workflow in the collection,
            // and it becomes the space's active workflow; later adds leave the active workflow
            // unchanged.
            if (Count == 1)
            {
                ((WorkflowSpace) Owner).SetAsActiveWorkflow(item);
            }
        }

        protected override ICollection<Workflow> CreateItemsCollection()
        {
            return new WorkflowInternalCollection((WorkflowSpace) Owner);
        }

        protected override ICollection<Workflow> LoadPersistedItems()
        {
            var workflows = CreateItemsCollection();
            Owner.Context.Provider.GetService<IWorkflowDefinitionLoadService>().LoadWorkflows((WorkflowSpace) Owner, workflows);
            return workflows;
        }

        [Serializable]
        private class WorkflowInternalCollection : Collection<Workflow>
        {
            /// <summary>
            /// Null unless the owning space is in a WorkflowDefinitionContext, in which case the
            /// Guid indexer scans the list.
            /// </summary>
            private IDictionary<Guid, Workflow> idToWorkflowMap;

            public WorkflowInternalCollection(WorkflowSpace owner)
            {
                if (owner?.Context is WorkflowDefinitionContext)
                {
                    idToWorkflowMap = new Dictionary<Guid, Workflow>();
                }
            }

            internal Workflow this[Guid id]
            {
                get
                {
                    Workflow workflow = null;

                    if (idToWorkflowMap != null)
                    {
                        idToWorkflowMap.TryGetValue(id, out workflow);
                    }
                    else
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            if (this[i].Id == id)
                            {
                                workflow = this[i];
                                break;
                            }
                        }
                    }

                    return workflow;
                }
            }

            protected override void InsertItem(int index, Workflow item)
            {
                base.InsertItem(index, item);

                UpdateMap(item);
            }

            protected override void SetItem(int index, Workflow item)
            {
                base.SetItem(index, item);

                UpdateMap(item);
            }

            protected override void RemoveItem(int index)
            {
                // Captured before base.RemoveItem so its Id can still be removed from the map.
                var workflow = this[index];

                if (idToWorkflowMap != null)
                {
                    idToWorkflowMap.Remove(workflow.Id);
                }

                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                base.ClearItems();

                if (idToWorkflowMap != null)
                {
                    idToWorkflowMap.Clear();
                }
            }

            private void UpdateMap(Workflow item)
            {
                if (idToWorkflowMap != null)
                {
                    idToWorkflowMap[item.Id] = item;
                }
            }
        }
    }
}

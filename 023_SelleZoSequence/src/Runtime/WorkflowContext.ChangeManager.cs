/*
 * Records which workflow elements have been added, modified or deleted in a context, so the
 * context can tell what changed. Each Add* method checks the other sets before inserting.
 * Re-adding a persisted deleted element therefore becomes a modification, and deleting an element
 * drops its pending add or modify entry. All three sets share one comparer, which decides when two
 * instances count as the same element. While Enabled is false every Add* call returns without
 * recording, but Reset always clears the sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime

{
    internal sealed class WorkflowElementChangeManager
    {
        private WorkflowContext context;
        private HashSet<WorkflowElement> added;
        private HashSet<WorkflowElement> modified;
        private HashSet<WorkflowElement> deleted;
        private bool enabled;

        internal WorkflowElementChangeManager(WorkflowContext context)
        {
            Guard.ArgumentNotNull("context", context);

            this.context = context;

            // All three sets use the same comparer, so Contains, Remove and the lookup in the
            // deleted set agree on element identity.
            added = new HashSet<WorkflowElement>(WorkflowElementComparer<WorkflowElement>.Default);
            modified = new HashSet<WorkflowElement>(WorkflowElementComparer<WorkflowElement>.Default);
            deleted = new HashSet<WorkflowElement>(WorkflowElementComparer<WorkflowElement>.Default);

            // Tracking starts on; setting Enabled to false makes every Add* method return without
            // recording anything.
            enabled = true;
        }

        internal bool HasChanges
        {
            get
            {
                if (added.Count > 0)
                    return true;

                if (modified.Count > 0)
                    return true;

                if (deleted.Count > 0)
                    return true;

                return false;
            }
        }

        internal bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        internal IEnumerable<WorkflowElement> AddedWorkflowElements
        {
            get { return added.AsReadOnly(); }
        }

        internal IEnumerable<WorkflowElement> ModifiedWorkflowElements
        {
            get { return modified.AsReadOnly(); }
        }

        internal IEnumerable<WorkflowElement> DeletedWorkflowElements
        {
            get { return deleted.AsReadOnly(); }
        }

        internal void AddToAdded(IEnumerable<WorkflowElement> items)
        {
            if (!enabled)
                return;

            foreach (WorkflowElement item in items)
            {
                AddToAdded(item);
            }
        }

        internal void AddToAdded(WorkflowElement workflowElement)
        {
            if (!enabled)
                return;

            var owner = workflowElement.Owner;

            // Nothing is recorded, and no children are visited, when the element's owner is
            // already in the added set.
            if (!added.Contains(owner))
            {
                if (workflowElement.IsPersisted && modified.Contains(workflowElement))
                    modified.Remove(workflowElement);

                // The stored deleted instance may differ from workflowElement while still
                // comparing equal, which is why del, not workflowElement, receives the copied
                // values below.
                var del = deleted.FirstOrDefault(el => deleted.Comparer.Equals(el, workflowElement));
                if (del != null)
                {
                    deleted.Remove(workflowElement);
                    // Example: persisted element X is deleted, then a new instance Y that compares
                    // equal to X is added; Y's property values are written onto X and X goes to
                    // modified, so the net change is an update, not a delete plus an insert.
                    if (del.IsPersisted)
                    {
                        // Move values
                        foreach (var propertyName in workflowElement.PropertyBag.PropertyGetters)
                        {
                            var newValue = workflowElement.PropertyBag.Get(propertyName);
                            del.PropertyBag.Set(propertyName, newValue);
                        }

                        // Move to modified
                        modified.Add(del);
                    }
                    else
                    {
                        // A deleted element that was never persisted simply cancels out, and the
                        // new instance is recorded as added.
                        added.Add(workflowElement);
                    }
                }
                else
                {
                    added.Add(workflowElement);
                }

                // The context is attached and owner children are processed on every branch,
                // including when the element was merged into a modified entry.
                workflowElement.AttachContext(context);
                foreach (var childElement in WfUtil.EnumerateChildWorkflowElements(workflowElement, false, true))
                {
                    // Only children whose IsOwner is true are recorded, each through this same
                    // method, so their own owner children are handled in turn.
                    if (childElement.IsOwner == true)
                    {
                        AddToAdded(childElement);
                    }
                }
            }
        }

        internal void AddToModified(IEnumerable<WorkflowElement> items)
        {
            if (!enabled)
                return;

            foreach (WorkflowElement item in items)
            {
                AddToModified(item);
            }
        }

        internal void AddToModified(WorkflowElement workflowElement)
        {
            if (!enabled)
                return;

            WorkflowElement owner = workflowElement.Owner;

            // Changes to an element whose owner is already pending as added are not recorded
            // separately.
            if (added.Contains(owner))
                return;

            // Only persisted elements are tracked as modified, and nothing is added when the owner
            // is already in the modified set.
            if (workflowElement.IsPersisted && !modified.Contains(owner))
            {
                modified.Add(workflowElement);
            }
        }

        internal void AddToDeleted(IEnumerable<WorkflowElement> items)
        {
            if (!enabled)
                return;

            foreach (WorkflowElement item in items)
            {
                AddToDeleted(item);
            }
        }

        internal void AddToDeleted(WorkflowElement workflowElement)
        {
            if (!enabled)
                return;

            WorkflowElement owner = workflowElement.Owner;

            // If the owner is already deleted nothing changes; otherwise the element is recorded
            // and any pending add or modify for it is dropped.
            if (!deleted.Contains(owner))
            {
                deleted.Add(workflowElement);

                if (added.Contains(workflowElement))
                    added.Remove(workflowElement);

                if (modified.Contains(workflowElement))
                    modified.Remove(workflowElement);
            }
        }

        /// <summary>
        /// Clears all tracked changes even while Enabled is false, so HasChanges becomes false
        /// afterwards.
        /// </summary>
        internal void Reset()
        {
            added.Clear();
            modified.Clear();
            deleted.Clear();
        }

    }
}

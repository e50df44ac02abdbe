/*
 * Immutable payload for collection change events: the action, the index, the owner and the lists
 * of added and deleted elements. Both constructors copy their inputs into private lists, and the
 * accessors hand out read-only copies, never null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
namespace SelleZo.Sequence
{
    public sealed class WorkflowElementCollectionChangeEventArgs : EventArgs
    {
        private WorkflowElementCollectionChangeAction action;

        private object owner;

        private IEnumerable<WorkflowElement> addedItems;

        private int index;

        private IEnumerable<WorkflowElement> deletedItems;

        public WorkflowElementCollectionChangeEventArgs(int index, IEnumerable<WorkflowElement> deletedItems, IEnumerable<WorkflowElement> addedItems, object owner, WorkflowElementCollectionChangeAction action)
            : base()
        {
            this.index = index;

            if (deletedItems != null)
            {
                // ToList takes a snapshot at construction, so a lazy source such as Clear's Cast
                // over the live collection still shows the removed items after the collection has
                // been emptied.
                this.deletedItems = deletedItems.ToList();
            }

            if (addedItems != null)
            {
                this.addedItems = addedItems.ToList();
            }

            this.action = action;
            this.owner = owner;
        }

        /// <summary>
        /// Single-element form: a null deleted or added leaves that list null, which the accessors
        /// report as empty.
        /// </summary>
        public WorkflowElementCollectionChangeEventArgs(int index, WorkflowElement deleted, WorkflowElement added, object owner, WorkflowElementCollectionChangeAction action)
            : base()
        {
            this.index = index;

            if (deleted != null)
            {
                deletedItems = new List<WorkflowElement>();
                ((List<WorkflowElement>)deletedItems).Add(deleted);
            }

            if (added != null)
            {
                addedItems = new List<WorkflowElement>();
                ((List<WorkflowElement>)addedItems).Add(added);
            }

            this.action = action;
            this.owner = owner;
        }

        public WorkflowElementCollectionChangeAction Action
        {
            get { return this.action; }
        }

        public object Owner
        {
            get { return this.owner; }
        }

        public IList<WorkflowElement> AddedItems
        {
            get
            {
                if (addedItems == null)
                {
                    // A missing list becomes an empty read-only list, so handlers can enumerate
                    // without a null check.
                    return new List<WorkflowElement>().AsReadOnly();
                }
                // Each read builds a new copy, so handlers cannot change the stored list or the
                // lists other handlers see.
                return new List<WorkflowElement>(addedItems).AsReadOnly();
            }
        }

        public int Index
        {
            get { return this.index; }
        }

        public IList<WorkflowElement> DeletedItems
        {
            get
            {
                if (deletedItems == null)
                {
                    return new List<WorkflowElement>().AsReadOnly();
                }
                return new List<WorkflowElement>(deletedItems).AsReadOnly();
            }
        }
    }
}

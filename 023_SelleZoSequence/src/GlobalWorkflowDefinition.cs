/*
 * Base for workflow definitions that have a read-only Id and update stamps, all kept in the
 * element's property store and hidden from property grids.
 */
using System;
using System.ComponentModel;

namespace SelleZo.Sequence
{
    /// <summary>
    /// A definition shared by all workflows, stored under a fixed id.
    /// </summary>
    [Serializable]
    public abstract class GlobalWorkflowDefinition : WorkflowElement
    {
        [Browsable(false)]
        public Guid Id
        {
            get { return GetGuid("Id"); }
        }

        [Browsable(false)]
        public DateTime UpdatedAt
        {
            get { return Get<DateTime>("UpdatedAt"); }
            // Can be set only from within this assembly.
            internal set { Set("UpdatedAt", value); }
        }

        [Browsable(false)]
        public int UpdatedById
        {
            get { return Get<int>("UpdatedById"); }
            internal set { Set("UpdatedById", value); }
        }
    }
}

/*
 * Gives expressions access to the child workflow started by a sub-workflow activity. The child
 * instance id is read from the owning activity instance's value. The child is loaded once through
 * the execution service and wrapped in a WorkflowView. The loader object is stored in the view's
 * item store under "SubWorkflow" and in a field, so later reads reuse it.
 */
#pragma warning disable 1591
namespace SelleZo.Sequence.Activities
{
    using System;
    using System.ComponentModel;
    using SelleZo.Sequence;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security;


    [Designer("SelleZo.Sequence.Design.Expressions.SubWorkflowActivityExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class SubWorkflowActivityView : ActivityView
    {
        private SubWorkflowView subWorkflowInstance;

        internal SubWorkflowActivityView(SubWorkflowActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Null when the owner has no value; a boxed value of any type other than long makes the
        /// cast throw.
        /// </summary>
        public long? SubWorkflowInstanceId
        {
            get
            {
                long? id = null;

                if (Owner.Value != null)
                {
                    id = (long)Owner.Value;
                }

                return id;
            }
        }

        [Expressions.Compilation.SubWorkflowActivityViewExpressionNormalizer]
        public WorkflowView SubWorkflowInstance
        {
            get
            {
                // Ids of zero or below create no loader and fall through to return null.
                if (subWorkflowInstance == null)
                {
                    long subWorkflowInstanceId = SubWorkflowInstanceId.GetValueOrDefault();

                    if (subWorkflowInstanceId > 0)
                    {
                        // A loader stored earlier under "SubWorkflow" is reused before a new one
                        // is created.
                        subWorkflowInstance = GetItem<SubWorkflowView>("SubWorkflow");

                        if (subWorkflowInstance == null)
                        {
                            subWorkflowInstance = new SubWorkflowView(Owner, subWorkflowInstanceId);

                            SetItem("SubWorkflow", subWorkflowInstance);
                        }

                        return subWorkflowInstance.SubWorkflowInstance;
                    }
                }

                return subWorkflowInstance != null ? subWorkflowInstance.SubWorkflowInstance : null;
            }
        }

        private class SubWorkflowView
        {
            private readonly ActivityInstance parentActivityInstance;
            private readonly long subWorkflowInstanceId;
            private bool isLoaded;
            private WorkflowView subWorkflowInstance;

            internal SubWorkflowView(ActivityInstance parentActivityInstance, long subWorkflowInstanceId)
            {
                this.parentActivityInstance = parentActivityInstance;
                this.subWorkflowInstanceId = subWorkflowInstanceId;
            }

            internal WorkflowView SubWorkflowInstance
            {
                get
                {
                    // The lookup runs at most once; isLoaded is set even when no instance is
                    // found, so later reads return null without querying again.
                    if (!this.isLoaded)
                    {
                        // Load already executed workflow instance
                        WorkflowInstance wi = this.parentActivityInstance.WorkflowInstance.Engine.GetService<IWorkflowExecutionService>().GetWorkflowInstance(this.subWorkflowInstanceId);

                        if (wi != null)
                        {
                            this.subWorkflowInstance = new WorkflowView(wi);
                        }

                        this.isLoaded = true;
                    }

                    return this.subWorkflowInstance;
                }
            }
        }
    }
}

/*
 * Base class for views that give extension code access to a workflow instance, plus the dictionary
 * that hands the instance to each such view. WorkflowExtensionViewDictionary passes its
 * WorkflowView's workflow to its base constructor. Through InitializeView it sets each view's
 * instance to the WorkflowView's Owner. Until that happens, both Workflow and WorkflowInstance
 * return null.
 */
namespace SelleZo.Sequence
{
    public abstract class WorkflowExtensionView
    {
        #region Members

        private WorkflowInstance workflowInstance;

        #endregion

        #region Constructors

        protected WorkflowExtensionView()
        {
         
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns null instead of throwing when no instance has been set yet.
        /// </summary>
        protected Workflow Workflow
        {
            get
            {
                if (this.workflowInstance == null)
                {
                    return null;
                }
                return this.workflowInstance.Workflow;
            }
        }

        protected WorkflowInstance WorkflowInstance
        {
            get { return this.workflowInstance; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called from WorkflowExtensionViewDictionary.InitializeView; a later call replaces the
        /// earlier instance.
        /// </summary>
        internal void SetWorkflowInstance(WorkflowInstance workflowInstance)
        {
            this.workflowInstance = workflowInstance;
        }

        #endregion
    }

    #region WorkflowExtensionViewDictionary

    /// <summary>
    /// WorkflowExtensionViewDictionary.
    /// </summary>
    internal sealed class WorkflowExtensionViewDictionary : WorkflowElementExtensionViewDictionary
    {
        #region Fields

        private WorkflowView workflow;

        #endregion

        #region Constructors

        /// <summary>
        /// workflow must be non-null, because its Workflow is read in the base constructor call
        /// before the field is set.
        /// </summary>
        internal WorkflowExtensionViewDictionary(WorkflowView workflow)
            : base(workflow.Workflow)
        {
            this.workflow = workflow;
        }

        #endregion

        #region Overridden

        /// <summary>
        /// Views of any other type are left unchanged.
        /// </summary>
        protected override void InitializeView(object view)
        {
            if (view is WorkflowExtensionView)
            {
                ((WorkflowExtensionView)view).SetWorkflowInstance(workflow.Owner);
            }
        }

        #endregion
    }

    #endregion
}

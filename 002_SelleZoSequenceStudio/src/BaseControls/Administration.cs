using System;

using SelleZo.Sequence.Runtime;

using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Studio.BaseControls
{
	/// <summary>
	/// A base user control that can be used by UserControls that will need to use Sequence API calls.
	/// </summary>
	public class AdministrationControl : System.Web.UI.UserControl
	{
		/// <summary>
		/// Declares a script variable, named after the control's ID, that holds the control's element.
		/// </summary>
		protected void RegisterControlOnClient(System.Web.UI.Control c)
		{
			SelleZo.Sequence.Design.Web.UI.UIExtensions.RegisterControlOnClient(this, c);
		}

        /// <summary>
        /// Gets the Engine component ref.
        /// </summary>
		protected IWorkflowEngine Engine
		{
            // Every service property hands back what WorkflowElementHelper holds, so all controls
            // share the same engine and service objects.
            get { return WorkflowElementHelper.Engine; }
		}

        /// <summary>
        /// Gets the SelleZo.Sequence.Administration.Administration component ref.
        /// </summary>
		public SelleZo.Sequence.Administration.IAdministrationService AdministrationService
		{
            get { return WorkflowElementHelper.AdministrationService; }
		}

		/// <summary>
		/// Gets the design service component ref.
		/// </summary>
		public IWorkflowDesignService DesignService
		{
            get { return WorkflowElementHelper.DesignService; }
		}

		/// <summary>
		/// Gets the execution service component ref.
		/// </summary>
		public IWorkflowExecutionService ExecutionService
		{
            get { return WorkflowElementHelper.ExecutionService; }
		}

        /// <summary>
        /// Gets the OBS service component ref.
        /// </summary>
        public SelleZo.Sequence.Runtime.IObsService obsService
        {
            get { return WorkflowElementHelper.obsService; }
        }

		/// <summary>
		/// Restarts the Runtime Engine
		/// </summary>
		public void RestartEngine()
		{
		    // The restart goes through the shared helper, so it affects every control and page
		    // that uses the engine.
		    WorkflowElementHelper.RestartEngine();
		}
	}

	/// <summary>
	/// WorkflowControl control.
	/// </summary>
	public class WorkflowControl : AdministrationControl
	{
		/// <summary>
		/// Setting WorkflowId only marks the cache as stale; the workflow is loaded on the next
		/// read of Workflow and then reused.
		/// </summary>
		private bool		workflowIdChanged;
		private Guid		workflowId = Guid.Empty;
		private Workflow	workflow;
		
		/// <summary>
		/// Gets or sets the Workflow unique identifier.
		/// </summary>
		public Guid WorkflowId
		{
			get
			{
				return workflowId;
			}
			set
			{
				workflowId = value;
				workflowIdChanged = true;
			}
		}

		/// <summary>
		/// Gets the currently selected <see cref="Workflow"/>.
		/// </summary>
		public virtual Workflow Workflow
		{
			get
			{
				if (workflowIdChanged)
				{
					workflow = WorkflowElementHelper.GetWorkflow(workflowId);
					workflowIdChanged = false;
				}
				return workflow;
			}
		}
	}

	/// <summary>
	/// WorkflowInstance control.
	/// </summary>
	public class WorkflowInstanceControl : WorkflowControl
	{
		/// <summary>
		/// An id of -1 means no workflow instance has been chosen yet.
		/// </summary>
		private bool				workflowInstanceIdChanged;
		private long				workflowInstanceId = -1;
		private WorkflowInstance	workflowInstance;

		/// <summary>
		/// Gets the workflow currently intanced and selected in <see cref="WorkflowInstance"/>.
		/// </summary>
		public override Workflow Workflow
		{
			get
			{
				// For instance controls the workflow always comes from the instance, so a
				// WorkflowId set on this control is ignored.
				if (this.WorkflowInstance != null)
				{
					return this.WorkflowInstance.Workflow;
				}
				
				return null;
			}			
		}

		/// <summary>
		/// Gets or sets the WorkflowInstance unique identifier.
		/// </summary>
		public long WorkflowInstanceId
		{
			get
			{
				return workflowInstanceId;
			}
			set
			{
				workflowInstanceId = value;
				workflowInstanceIdChanged = true; //The workflow instance id property was changed.
			}
		}

		/// <summary>
		/// Get and inits the current selected <see cref="WorkflowInstance"/>.
		/// </summary>
		public virtual WorkflowInstance WorkflowInstance
		{
			get
			{
				if (workflowInstanceIdChanged)
				{
					// The flag is never cleared, so once an id is set every read fetches the
					// workflow instance again.
					workflowInstance = WorkflowElementHelper.GetWorkflowInstance(workflowInstanceId);
				}
				return workflowInstance;
			}
		}
	}
}

using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Studio.BaseControls
{
	/// <summary>
	/// ActivityInstance control.
	/// </summary>
	public class ActivityInstanceControl : WorkflowInstanceControl, BasePages.IActivityPage<Activity>
	{
		/// <summary>
		/// An id of -1 means no activity instance has been chosen yet.
		/// </summary>
		private bool					activityInstanceChanged;
		private long					activityInstanceId = -1;
		private ActivityInstance		activityInstance;
		
		/// <summary>
		/// Gets or sets the ActivityInstance unique identifier.
		/// </summary>
		public long ActivityInstanceId
		{
			get
			{
				return activityInstanceId;
			}
			set
			{
				activityInstanceId = value;
				activityInstanceChanged = true; //The activity instance id property was changed.
			}
		}

		/// <summary>
		/// Gets the current intanced <see cref="ActivityInstance"/>.
		/// </summary>
		public ActivityInstance ActivityInstance
		{
			get
			{
				// The flag is never cleared here, so once an id is set every read fetches the
				// activity instance again.
				if (activityInstanceChanged)
				{
					activityInstance = WorkflowElementHelper.GetActivityInstance(activityInstanceId);
				}

				return activityInstance;
			}
		}

		/// <summary>
		/// Gets the workflow currently intanced and selected in <see cref="ActivityInstance"/>.
		/// </summary>
		public override Workflow Workflow
		{
			get 
			{
				// The workflow is taken from the instance that owns the activity instance, never
				// from WorkflowId.
				if (this.WorkflowInstance != null)
				{
					return this.WorkflowInstance.Workflow;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Get and inits the current selected <see cref="WorkflowInstance"/>.
		/// </summary>
		public override WorkflowInstance WorkflowInstance
		{
			get
			{
				// This reads the ActivityInstance property, so the instance is fetched from the id
				// when it has been set.
				ActivityInstance instance = this.ActivityInstance;
				if (instance != null)
				{
					return instance.WorkflowInstance;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the activity currently selected in <see cref="ActivityInstance"/>.
		/// </summary>
		public Activity Activity
		{
			get
			{
				if (activityInstance != null)
				{
					return activityInstance.Activity;
				}

				return null;
			}
		}
	}
}

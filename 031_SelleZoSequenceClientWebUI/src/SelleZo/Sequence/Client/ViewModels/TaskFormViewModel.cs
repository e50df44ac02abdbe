using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of a task's form: the task, whether the user may fetch or return it, and the
	/// completion the submit asks for (this task, or all tasks of the activity).
	/// </summary>
	public class TaskFormViewModel : FormViewModel
	{
		public TaskFormViewModel(ITaskFormUIView view)
			: base(view)
		{
		}

		public TaskInstance TaskInstance { get; set; }

		public override FormPermissionAccess PermissionAccess
		{
			get { return TaskInstance == null ? base.PermissionAccess : (FormPermissionAccess)TaskInstance.GetPermissionAccess(); }
		}

		public bool CanFetch { get; set; }

		public bool CanReturn { get; set; }

		public string FetchTaskText { get; set; }

		public string ReturnTaskText { get; set; }

		public IDelegateCommand Fetch { get; set; }

		public IDelegateCommand Return { get; set; }

		public bool SetTaskCompleted { get; set; }

		public bool SetAllTasksCompleted { get; set; }
	}
}

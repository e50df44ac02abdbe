using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model shown when a rollback was refused: why, and (when the activity allows it) the
	/// offer to force the rollback of the activity or only of its branch.
	/// </summary>
	public class ActivityRollbackConfirmationViewModel : ViewModel<IActivityRollbackConfirmationUIView>
	{
		public ActivityRollbackConfirmationViewModel(IActivityRollbackConfirmationUIView view)
			: base(view)
		{
		}

		public string CancelReason { get; set; }

		public bool SupportsForceRollback { get; set; }

		public string ForceRollbackConfirmationText { get; set; }

		public string ForceRollbackButtonText { get; set; }

		public bool ForceRollback { get; set; }

		public bool BranchOnly { get; set; }

		public IDelegateCommand Rollback { get; set; }
	}
}

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of a form activity's form view: the activity instance, the user's access to it,
	/// the posted data (Data) and the commands that store it (Save) or store it and complete the
	/// activity (Submit); a failed save sets SavingErrors.
	/// </summary>
	public class FormViewModel : ViewModel<IFormUIView>
	{
		public FormViewModel(IFormUIView view)
			: base(view)
		{
		}

		public ActivityInstance ActivityInstance { get; set; }

		public IFormActivity FormActivity
		{
			get { return ActivityInstance == null ? null : ActivityInstance.Activity as IFormActivity; }
		}

		public virtual FormPermissionAccess PermissionAccess
		{
			get { return ActivityInstance == null ? FormPermissionAccess.FullControl : (FormPermissionAccess)ActivityInstance.GetPermissionAccess(); }
		}

		public FormInstance Data { get; set; }

		public bool CanNavigateFromView { get; set; }

		public IDelegateCommand Save { get; set; }

		public IDelegateCommand Submit { get; set; }

		public bool SavingErrors { get; set; }

		/// <summary>
		/// The form runs in the designer's debugger, which uses the XHTML-compatible stylesheets.
		/// </summary>
		public bool InDebugMode { get; set; }
	}
}

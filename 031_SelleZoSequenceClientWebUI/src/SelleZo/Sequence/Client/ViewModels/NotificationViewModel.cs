using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of a notice: its text and the image shown beside it.
	/// </summary>
	public class NotificationViewModel : ViewModel<INotificationUIView>
	{
		public NotificationViewModel(INotificationUIView view, NotificationData data)
			: base(view)
		{
			Message = data.Message;
			ImageType = data.ImageType;
		}

		public string Message { get; set; }

		public NotificationImageType ImageType { get; set; }
	}
}

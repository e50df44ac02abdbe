namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// A notice for the user: the text and the image shown beside it.
	/// </summary>
	public class NotificationData
	{
		public string Message { get; set; }

		public NotificationImageType ImageType { get; set; }
	}

	public enum NotificationImageType
	{
		None = 0,
		Information,
		Warning,
		Succeeded,
		Error
	}
}

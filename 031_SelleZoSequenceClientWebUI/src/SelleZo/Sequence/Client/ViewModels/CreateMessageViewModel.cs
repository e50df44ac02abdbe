using System;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the view that writes a message (or a task, which has a due date) of a message
	/// activity: what the user typed, how the message goes out, the captions, and the commands
	/// that send it (SendAnother keeps the view open for the next one) or reset the view.
	/// </summary>
	public class CreateMessageViewModel : ViewModel<ICreateMessageUIView>
	{
		public CreateMessageViewModel(ICreateMessageUIView view)
			: base(view)
		{
			Recipients = new ObservableCollection<Recipient>();
			EnableHtmlDesigntime = true;
		}

		public long ActivityInstanceId { get; set; }

		public long WorkflowInstanceId { get; set; }

		public bool IsTask { get; set; }

		public MessageFormat Format { get; set; }

		public bool EnableHtmlDesigntime { get; set; }

		public ObservableCollection<Recipient> Recipients { get; set; }

		public string Subject { get; set; }

		public string Body { get; set; }

		public DateTime DueDate { get; set; }

		public MessageMode Mode { get; set; }

		public bool SendAnother { get; set; }

		public IDelegateCommand Submit { get; set; }

		public IDelegateCommand Reset { get; set; }

		public string Title { get; set; }

		public string RecipientsTitle { get; set; }

		public string RecipientsButtonTooltip { get; set; }

		public string ChooseRecipientValidationMessage { get; set; }

		public string SubjectTitle { get; set; }

		public string BodyTitle { get; set; }

		public string DueDateTitle { get; set; }

		public string ModeTitle { get; set; }

		public string SendButtonText { get; set; }

		public string SendAnotherButtonText { get; set; }

		public string ResetButtonText { get; set; }
	}
}

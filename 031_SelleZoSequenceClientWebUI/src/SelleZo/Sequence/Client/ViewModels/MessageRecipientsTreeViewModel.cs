using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.ViewModels
{
	/// <summary>
	/// The model of the tree of a message's recipients: its root, whose first child is the "all
	/// recipients" node ("A"), with groups ("G" + organization id) and message instances ("M" +
	/// message instance id) below it.
	/// </summary>
	public class MessageRecipientsTreeViewModel : RecipientsDialogViewModel<IMessageRecipientsTreeUIView>
	{
		public MessageRecipientsTreeViewModel(IMessageRecipientsTreeUIView view)
			: base(view)
		{
		}

		public HierarchyItem RootItem { get; set; }

		public string AllRecipientsName { get; set; }

		public string AllRecipientsCheckedValidationMessage { get; set; }
	}
}

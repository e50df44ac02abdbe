using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.DocMan.Configuration;
using SelleZo.Sequence.DocMan.Transportation;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Reporting;
using SelleZo.Sequence.Rules;
using SelleZo.Sequence.WindowsServices.BRS.Data;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;

namespace SelleZo.Sequence.WindowsServices.BRS.Providers
{
	/// <summary>
	/// Data Provider for Message Delivery.
	/// </summary>
	public interface IMessageDeliveryDataProvider : IDataProvider
	{
		/// <summary>
		/// Gets not delivered messages.
		/// </summary>
		MessageDeliveryItemCollection GetNotDeliveredMessages(int numOfServices, int modValue, int pageSize = 0);
		/// <summary>
		/// Returns message delivery item collection from MessageDeliveryQueue.
		/// </summary>
		MessageDelegateItemCollection GetDelegateEmails(long messageInstanceId);
		/// <summary>
		/// Updates message's SendStatus in MessageInstance.
		/// </summary>
		void UpdateSendStatus(long messageInstanceId, SendStatus status, int sendRetries);

		/// <summary>
		/// Same status update as UpdateSendStatus, but it applies to messages of the given activity
		/// instance.
		/// </summary>
		void UpdateSendStatusByActivityInstance(long activityInstanceId, SendStatus status, int sendRetries);

		/// <summary>
		/// Looks up a template by name for the given culture.
		/// </summary>
		string GetMessageTemplate(string name, CultureInfo culture);
	}
}

/*
 * Internal hook that receives a message delivery item during its creation.
 */
using SelleZo.Sequence.WindowsServices.BRS.Messaging;

namespace SelleZo.Sequence.WindowsServices.BRS.Data
{
	internal interface IMessageDeliveryItemInspector
	{
		void OnMessageDeliveryItemCreating(MessageDeliveryItem item);
	}
}

using SelleZo.Sequence.WindowsServices.BRS.Messaging;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.Providers
{
	/// <summary>
	/// Message delivery data provider inspector.
	/// </summary>
	internal interface IMessageDeliveryDataProviderInspectorBuilder
	{
		/// <summary>
		/// Builds inspector.
		/// </summary>
		void BuildInspector(IServiceProviderEx serviceProvider, IMessageTemplateProvider emailTemplateProvider, EmailSenderInfo emailSenderInfo, MessageSendingConfiguration	messageSendingConfiguration);
	}
}

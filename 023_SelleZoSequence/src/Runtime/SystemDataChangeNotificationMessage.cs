/*
 * Wraps a notification message that names a changed data source by its Guid; DataSourceId is the
 * one member this class adds to the data contract for serialization.
 */
namespace SelleZo.Sequence.Runtime
{
    using System.Runtime.Serialization;
    using SelleZo.Sequence.Configuration;

	[DataContract(Namespace = "http://workflow.example/sequence/2008/03/notifications")]
    internal sealed class SystemDataChangeNotificationMessage : NotificationMessage
	{
        internal SystemDataChangeNotificationMessage(System.Guid dataSourceId)
		{
			this.DataSourceId = dataSourceId;
		}

        private SystemDataChangeNotificationMessage()
        { 
        }

		[DataMember]
        internal System.Guid DataSourceId { get; set; }
	}
}

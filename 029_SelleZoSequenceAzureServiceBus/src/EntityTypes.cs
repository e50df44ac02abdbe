/*
 * Lists the two entity kinds a message entity can be: queue or topic.
 */
namespace SelleZo.Sequence.AzureServiceBus
{
    public enum EntityTypes
    {
        Queue,
        Topic
    }
}

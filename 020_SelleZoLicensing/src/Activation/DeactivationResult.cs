/*
 * Deactivation result carrying only the base success flag and message.
 */
namespace SelleZo.Licensing.Activation
{
    using System.Xml.Serialization;

    [XmlInclude(typeof(ServerRequestResult))]
    public class DeactivationResult : ServerRequestResult
    {
    }
}

/*
 * Server reply to a deactivation; it adds nothing to the base response.
 */
namespace SelleZo.Licensing.Activation
{
    using System.Xml.Serialization;

    [XmlInclude(typeof(LicenseResponse))]
    public class DeactivationResponse : LicenseResponse
    {
    }
}

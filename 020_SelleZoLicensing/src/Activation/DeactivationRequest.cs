/*
 * Request to deactivate a license, identified by its serial number GUID; the locale comes from the
 * base request. The XmlInclude names the base type for the serializer.
 */
namespace SelleZo.Licensing.Activation
{
    using SelleZo.Licensing;
    using System;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "deactivationRequest", Namespace = "http://schemas.sellezo.com/products/licensing/2007/20")]
    [XmlInclude(typeof(LicenseRequest))]
    public class DeactivationRequest : LicenseRequest
    {
        private Guid serialNumber;

        [XmlElement(ElementName = "serialNumber")]
        public Guid SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }
    }
}

/*
 * Request to reactivate an existing license. It names the license by serial number GUID and
 * carries a hash of the current machine, which XmlSerializer writes as base64; the locale comes
 * from the base request.
 */
namespace SelleZo.Licensing.Activation
{
    using SelleZo.Licensing;
    using System;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "reactivationRequest", Namespace = "http://schemas.sellezo.com/products/licensing/2007/20")]
    [XmlInclude(typeof(LicenseRequest))]
    public class ReactivationRequest : LicenseRequest
    {
        private Guid serialNumber;
        private byte[] machineHash;

        [XmlElement(ElementName = "serialNumber")]
        public Guid SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        [XmlElement(ElementName = "machineHash")]
        public byte[] MachineHash
        {
            get { return machineHash; }
            set { machineHash = value; }
        }
    }
}

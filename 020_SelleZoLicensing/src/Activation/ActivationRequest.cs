/*
 * XML-serializable activation request sent to the server. On top of the locale from the base
 * request, it carries the product's GUID, the product key, a hash identifying the machine, and an
 * optional list of named parameters. The element names and the namespace set by the attributes
 * define the wire format, so renaming them changes what the server receives.
 */
namespace SelleZo.Licensing.Activation
{
    using SelleZo.Licensing;
    using System;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "activationRequest", Namespace = "http://schemas.sellezo.com/products/licensing/2007/20")]
    public class ActivationRequest : LicenseRequest
    {
        private byte[] machineHash;
        private Guid productGuid;
        private string productKey;
        private ActivationRequestProductParameter[] parameters;

        /// <summary>
        /// XmlSerializer writes this byte array as base64 text.
        /// </summary>
        [XmlElement(ElementName = "machineHash")]
        public byte[] MachineHash
        {
            get { return machineHash; }
            set { machineHash = value; }
        }

        [XmlElement(ElementName = "productGuid")]
        public Guid ProductGuid
        {
            get { return productGuid; }
            set { productGuid = value; }
        }

        [XmlElement(ElementName = "productKey")]
        public string ProductKey
        {
            get { return productKey; }
            set { productKey = value; }
        }

        [XmlArray(ElementName = "parameters")]
        [XmlArrayItem(ElementName = "parameter")]
        public ActivationRequestProductParameter[] Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }
    }
}

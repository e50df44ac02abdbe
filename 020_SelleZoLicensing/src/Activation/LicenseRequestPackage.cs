/*
 * Bundles activation, deactivation and reactivation requests into one XML document, rooted in the
 * licensing namespace. Each array is serialized as a wrapper element holding one item element per
 * request. A null array is omitted from the output.
 */
namespace SelleZo.Licensing.Activation
{
    using SelleZo.Licensing;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "licenseRequestPackage", Namespace = "http://schemas.sellezo.com/products/licensing/2007/20")]
    public class LicenseRequestPackage
    {
        private ActivationRequest[] activationRequests;
        private DeactivationRequest[] deactivationRequests;
        private ReactivationRequest[] reactivationRequests;

        [XmlArray(ElementName = "activationRequests")]
        [XmlArrayItem(ElementName = "activationRequest")]
        public ActivationRequest[] ActivationRequests
        {
            get { return activationRequests; }
            set { activationRequests = value; }
        }

        [XmlArray(ElementName = "deactivationRequests")]
        [XmlArrayItem(ElementName = "deactivationRequest")]
        public DeactivationRequest[] DeactivationRequests
        {
            get { return deactivationRequests; }
            set { deactivationRequests = value; }
        }

        /// <summary>
        /// Items are named "reactivationRequests", the same as their wrapper, so any reader of this
        /// XML must expect that name for each item.
        /// </summary>
        [XmlArray(ElementName = "reactivationRequests")]
        [XmlArrayItem(ElementName = "reactivationRequests")]
        public ReactivationRequest[] ReactivationRequests
        {
            get { return reactivationRequests; }
            set { reactivationRequests = value; }
        }
    }
}

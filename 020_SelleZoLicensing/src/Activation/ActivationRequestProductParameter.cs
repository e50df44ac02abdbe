/*
 * A single name/value pair carried in an activation request's parameter list.
 */
namespace SelleZo.Licensing.Activation
{
    using SelleZo.Licensing;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "parameter", Namespace = "http://schemas.sellezo.com/products/licensing/2007/20")]
    public class ActivationRequestProductParameter
    {
        private string name;
        private object value;

        /// <summary>
        /// XmlSerializer requires a parameterless constructor.
        /// </summary>
        public ActivationRequestProductParameter()
        {
        }

        /// <summary>
        /// Value is typed object, so XmlSerializer writes its runtime type (xsi:type) along with
        /// it. This constructor only ever stores a string.
        /// </summary>
        public ActivationRequestProductParameter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        [XmlElement(ElementName = "name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlElement(ElementName = "value")]
        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}

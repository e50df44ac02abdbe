/*
 * Holds an e-mail address with an optional display name, splits it into user and host at the first
 * '@', and formats it as text. The address is checked and parsed at construction or on XML read,
 * and the display name is cleaned of quotes. ToString builds the quoted form once and keeps it.
 * The custom XML form writes Address and then DisplayName only when one is set, so reading it back
 * restores both.
 */
namespace SelleZo.Sequence.Jobs.Listeners.Email
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [Serializable]
    public sealed class MailAddress : IXmlSerializable
    {
        string fullAddress;

        /// <summary>
        /// Leaves every property null until ReadXml fills them.
        /// </summary>
        MailAddress() { }

        public MailAddress(string address) : this(address, null) { }

        public MailAddress(string address, string displayName)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            if (address == String.Empty)
            {
                throw new ArgumentException(String.Format("Parameter \"{0}\" cannot be empty", "address"), "address");
            }

            this.Address = address;

            if (!String.IsNullOrEmpty(displayName))
            {
                // Quotes are stripped before whitespace, so a name written with quotes around "
                // Bob " becomes Bob.
                this.DisplayName = displayName.Trim(new char[] { '"' }).Trim();
            }

            this.GetParts(address);
        }

        public string Address { get; private set; }

        public string DisplayName { get; private set; }

        public string Host { get; private set; }

        public string User { get; private set; }

        /// <summary>
        /// Splits at the first '@': "a@b@c" gives User "a" and Host "b@c". With no '@', User and
        /// Host stay null.
        /// </summary>
        void GetParts(string address)
        {
            if (!String.IsNullOrEmpty(address))
            {
                int index = address.IndexOf('@');

                if (index > -1)
                {
                    this.User = address.Substring(0, index);
                    this.Host = address.Substring(index + 1);
                }
            }
        }

        public override string ToString()
        {
            // The text is built on the first call and reused on every later call.
            if (fullAddress == null)
            {
                if (!String.IsNullOrEmpty(DisplayName))
                {
                    var builder = new StringBuilder();

                    if (DisplayName.StartsWith(@"""") && DisplayName.EndsWith(@""""))
                    {
                        builder.Append(DisplayName);
                    }
                    else
                    {
                        // For DisplayName Bob and Address a@b, the result is "Bob" <a@b>, with the
                        // quotes kept.
                        builder.AppendFormat(@"""{0}""", DisplayName);
                    }

                    builder.AppendFormat(" <{0}>", Address);

                    fullAddress = builder.ToString();
                }
                else
                {
                    fullAddress = Address;
                }
            }

            return fullAddress;
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                reader.MoveToContent();
                reader.ReadStartElement();

                this.Address = reader.ReadElementString("Address");
                this.GetParts(this.Address);
                // DisplayName is optional and is read only when it is the next element, matching
                // WriteXml, which leaves it out when empty.
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "DisplayName")
                {
                    this.DisplayName = reader.ReadElementString("DisplayName");
                }

                reader.ReadEndElement();
            }
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Address", this.Address);
            if (!String.IsNullOrEmpty(this.DisplayName))
            {
                writer.WriteElementString("DisplayName", this.DisplayName);
            }
        }

        #endregion
    }
}

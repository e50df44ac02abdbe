using System.IO;
using System.Xml;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// XML readers that refuse document type definitions and resolve no external resources, so
    /// untrusted input cannot expand entities or reach files and URLs.
    /// </summary>
    public static class XmlReaderUtil
    {
        private static XmlReaderSettings CreateSettings()
        {
            return new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
        }

        public static XmlReader CreateSafeXmlReader(this Stream input)
        {
            return XmlReader.Create(input, CreateSettings());
        }

        public static XmlReader CreateSafeXmlReader(this TextReader input)
        {
            return XmlReader.Create(input, CreateSettings());
        }

        public static XmlReader CreateSafeXmlReader(string inputUri)
        {
            return XmlReader.Create(inputUri, CreateSettings());
        }
    }
}

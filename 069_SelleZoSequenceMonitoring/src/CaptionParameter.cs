using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// The caption of a query parameter in one culture.
    /// </summary>
    [Serializable]
    public class CaptionParameter : Base<CaptionParameter>
    {
        private string caption;
        private string culture;

        internal CaptionParameter(string caption, string culture)
        {
            this.caption = caption;
            this.culture = culture;
        }

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnChange(null);
            }
        }

        public string Culture
        {
            get { return culture; }
            set
            {
                culture = value;
                OnChange(null);
            }
        }

        public override int CompareTo(CaptionParameter other)
        {
            return string.Compare(Culture, other.Culture, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// The captions of a query parameter, one for each culture.
    /// </summary>
    [Serializable]
    public class CaptionParameterList : BaseList<CaptionParameter>
    {
        public CaptionParameterList() { }

        /// <summary>
        /// The caption in the culture, else the en-US one, else the first; null when the list is
        /// empty.
        /// </summary>
        public CaptionParameter this[string culture]
        {
            get
            {
                return list.Find(c => c.Culture == culture)
                    ?? list.Find(c => c.Culture == "en-US")
                    ?? list.FirstOrDefault();
            }
        }

        /// <summary>
        /// Adds the caption of a culture, or replaces the caption the culture has.
        /// </summary>
        public CaptionParameter Add(string caption, string culture)
        {
            CaptionParameter item = list.Find(c => c.Culture == culture);
            if (item != null)
            {
                item.Caption = caption;
                return item;
            }

            item = new CaptionParameter(caption, culture);
            item.OnChanged += new EventHandler<EventArgs>(ChangeProp);
            OnChange(null);
            list.Add(item);
            return item;
        }

        public void Remove(string culture)
        {
            if (list.RemoveAll(c => c.Culture == culture) > 0)
                OnChange(null);
        }

        /// <summary>
        /// The captions as XML, or null when there are none.
        /// </summary>
        public string ConvertCaptionParameterToXml()
        {
            if (list.Count == 0)
                return null;

            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter writer = new XmlTextWriter(sw))
            {
                writer.WriteStartElement("captions");
                foreach (CaptionParameter item in list)
                {
                    writer.WriteStartElement("caption");
                    writer.WriteElementString("text", item.Caption);
                    writer.WriteElementString("culture", item.Culture);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds the captions of the XML that <see cref="ConvertCaptionParameterToXml"/> writes; the
        /// XML may also come escaped, as the parameter list stores it inside its own element.
        /// </summary>
        public void CovertXmlToCaptionParameterList(string xmlCaptions)
        {
            if (string.IsNullOrEmpty(xmlCaptions))
                return;

            string xml = xmlCaptions.Trim();
            if (!xml.StartsWith("<"))
            {
                XmlDocument escaped = new XmlDocument();
                escaped.LoadXml("<x>" + xml + "</x>");
                xml = escaped.DocumentElement.InnerText;
            }

            XmlDocument doc = new XmlDocument();
            using (XmlReader rdr = XmlReaderUtil.CreateSafeXmlReader(new StringReader(xml)))
            {
                doc.Load(rdr);
            }

            foreach (XmlNode node in doc.SelectNodes("/captions/caption"))
            {
                CaptionParameter item = new CaptionParameter(node.SelectSingleNode("text").InnerText, node.SelectSingleNode("culture").InnerText);
                item.OnChanged += new EventHandler<EventArgs>(ChangeProp);
                list.Add(item);
            }
        }
    }
}

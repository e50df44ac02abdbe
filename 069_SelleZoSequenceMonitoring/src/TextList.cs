using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using SelleZo.Sequence.Utility;
using System.IO;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// Represents a list of Text collection containing title and description of the dashboard, tab or filter.
    /// </summary>
    [Serializable]
    public class TextList : BaseList<Text>
    {
        /// <summary>
        /// Gets a Text with a number in list or Text on null if the index is less than 0 or greater than the count ot Text.
        /// </summary>
        public override Text this[int index]
        {
            get
            {
                // An index out of range yields null instead of throwing.
                if (index >= 0 && index < list.Count)
                    return list[index];
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets a Text with a dedicate language. 
        /// </summary>
        /// <param name="language">Specified language for translation.</param>
        public Text this[string language]
        {
            get
            {
                Text text = list.Find(p => p.Language == language);
                if (text == null)  
                {
                    // Fallback order: exact language, then en-US, then the smallest language name.
                    // With "fr-FR" and "de-DE" only, asking for "it-IT" returns "de-DE".
                    text = list.Find(p => p.Language == "en-US");
                    if (text == null)
                    {
                        // On an empty list Min throws, so this indexer never returns null for a
                        // list with no texts.
                        language = list.Min(p => p.Language);
                        text = list.Find(p => p.Language == language);
                    }

                }
                return text;
            }                         
        }

        /// <summary>
        /// Adding a new Text with a specified language.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="description">Description.</param>
        /// <param name="language">Language.</param>
        /// <returns>
        /// Returns an instance of an Text representing created Text.
        /// </returns>
        public Text Add(string title, string description, string language)
        {
            Text text = new Text(title, description, language);
            text.OnChanged += new EventHandler<System.EventArgs>(ChangeProp);
            // The change is raised before the text is added, so handlers do not yet see it in the
            // list.
            OnChange(null);
            list.Add(text);
            return text;
        }

        /// <summary>
        /// Remove a Text with a  specified language from collection. 
        /// </summary>
        /// <param name="language">Specified language for translation.</param>
        public void Remove(string language)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Only the first text in the given language is removed, and the change event fires
                // only when one is found.
                if (list[i].Language == language)
                {
                    list.RemoveAt(i);
                    OnChange((null));
                    return;
                }
            }            
        }

        /// <summary>
        /// Insert a new Text with a specified language.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="description">Description.</param>
        /// <param name="language">Language.</param>
        /// <returns>
        /// Returns an instance of an Text representing created Text.
        /// </returns>
        internal Text Insert(string title, string description, string language)
        {
            // Insert raises no change event, so loading from XML does not mark the list as
            // changed.
            Text text = new Text(title, description, language);
            text.OnChanged += new EventHandler<System.EventArgs>(ChangeProp);
            list.Add(text);
            return text;
        }

        /// <summary>
        /// Converts a Text list to string xml.
        /// </summary>
        /// <returns>
        /// String containig a Text list in XML format. Or null if Text List is empty. 
        /// </returns>
        public string ConvertTextListToXml()
        {
            // An empty list yields null, which the reader skips as nothing to load.
            if (null != list && list.Count != 0)
            {
                StringBuilder strTextList = new StringBuilder();
                StringWriter swTextList = new StringWriter(strTextList);
                XmlTextWriter writerxmlParameters = new XmlTextWriter(swTextList);

                try
                {
                    writerxmlParameters.WriteStartElement("texts");
                    for (int i = 0; i < list.Count; i++)
                    {
                        writerxmlParameters.WriteStartElement("text");
                        writerxmlParameters.WriteElementString("title", list[i].Title);
                        writerxmlParameters.WriteElementString("description", list[i].Description);
                        writerxmlParameters.WriteElementString("language", list[i].Language);                        
                        writerxmlParameters.WriteEndElement();
                    }
                    writerxmlParameters.WriteEndElement();
                }
                finally
                {
                    if (null != writerxmlParameters && writerxmlParameters.WriteState != WriteState.Closed)
                        writerxmlParameters.Close();

                    if (null != swTextList)
                        swTextList.Close();
                }

                return strTextList.ToString();
            }
            return null;
        }

        /// <summary>
        /// Converts a Text xml to Text list. 
        /// </summary>
        /// <param name="xmlText">String of xml with Text collection.</param>
        public void CovertXmlToTextList(object xmlText)
        {
            if (null != xmlText && xmlText.ToString() != string.Empty)
            {
                XmlDataDocument xmlDataDocParameterList = new XmlDataDocument();
                using (XmlReader rdr = XmlReaderUtil.CreateSafeXmlReader(new StringReader(xmlText.ToString())))
                {
                    xmlDataDocParameterList.Load(rdr);
                }
                // Throws when the root element is not texts. Children are read by position in the
                // order title, description, language, matching the writer.
                XmlNodeList list = xmlDataDocParameterList.SelectSingleNode("/texts").ChildNodes;
                for (int k = 0; k < list.Count; k++)
                {                   
                    string title = list.Item(k).ChildNodes[0].InnerText;
                    string description = list.Item(k).ChildNodes[1].InnerText;                                        
                    string language = list.Item(k).ChildNodes[2].InnerText;                    

                    // Texts are added, not replaced, so loading into a filled list can leave two
                    // texts for one language; lookups then take the first.
                    Insert( title, description, language);
                }
            }
        }

        /// <summary> 
        /// Parse Xml to object.
        /// </summary>
        /// <param name="xml">XML.</param>
        public static TextList Parse(string xml) 
        {
            // Null or empty XML gives an empty list, on which the language indexer throws.
            TextList list = new TextList();
            list.CovertXmlToTextList(xml);
            return list;
        }
    }
}

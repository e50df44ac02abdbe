using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// Represents a parameter collection of a DashboardFilter. 
    /// </summary>
    [Serializable]
    public class ParameterList : BaseList<Parameter>
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public ParameterList() { }


        /// <summary>
        /// Count parameters with show=true 
        /// </summary>
        public int CountShowParameter
        {
            // Counts every parameter in the list whose Show flag is set, regardless of order or
            // Id.
            get { return list.Count(p => p.Show); }
        }

        /// <summary>
        /// Gets a Parameter with a dedicated name.
        /// </summary>
        public Parameter this[string nameParameter]
        {
            // The match ignores case through ToLower, so "Region" and "REGION" find the same
            // parameter; the first match wins if names repeat. A null argument or a stored null
            // name throws.
            get { return list.Find(p => p.Name.ToLower() == nameParameter.ToLower()); }           
        }


        /// <summary>
        /// Add a new Paramter with a speciefied properties.
        /// </summary>
        /// <param name="name">Name of new parameter.</param>
        /// <param name="type">Parameter type.</param>
        /// <param name="defaultValue">Parameter default value.</param>
        /// <param name="controlType">Parameter controle type.</param>
        /// <param name="source">Parameter source.</param>
        /// <param name="displayfiled">DisplayField name.</param>
        /// <param name="show">Show parameter.</param>
        /// <param name="captionParameter">CaptionList for parameter</param>
        /// <returns>
        ///     An instance of a Parameter representing created parameter for a query.
        /// </returns>
        public Parameter Add(string name, string type, string defaultValue, int controlType, string source, string displayfiled, bool show, CaptionParameterList captionParameter)
        {
            // The new Id is one above the largest existing Id, not the count: with Ids 1, 2 and 5
            // the next is 6; an empty list starts at 1. Gaps left by removed parameters are never
            // reused.
            Parameter param = new Parameter((list.Count == 0 ? 1 : list.Max(p => p.Id) + 1)
                                                , name
                                                , type
                                                , defaultValue
                                                , controlType
                                                , source
                                                , displayfiled
                                                , show
                                                , captionParameter);

            // Subscribing before the add lets later property changes of the parameter propagate to
            // the list through ChangeProp.
            param.OnChanged += new EventHandler<System.EventArgs>(ChangeProp);
            // The list reports itself changed before the parameter is added, so a handler reading
            // the list at that moment does not yet see it.
            OnChange(null);
            list.Add(param);
            return param;
        }
        
        /// <summary>
        /// Add a new Paramter with a speciefied properties.
        /// </summary>
        /// <param name="name">Name of new parameter.</param>
        /// <param name="type">Parameter type.</param>
        /// <param name="value">Parameter value.</param>
        /// <returns>
        ///   An instance of a Parameter representing created parameter for a query.
        /// </returns>
        public Parameter Add(string name, System.Data.DbType type, object value)
        {
            // The DbType enum name becomes the type string, the value's ToString the default, and
            // the name doubles as the display field; Show is false and the caption list is empty.
            return Add(name, System.Enum.GetName(typeof(System.Data.DbType), type), null != value ? value.ToString() : string.Empty, 0, string.Empty, name, false, new CaptionParameterList());
        }


        /// <summary>
        /// Inserts a new Paramter with a speciefied properties.
        /// </summary>
        /// <param name="id">Id of parameter.</param>
        /// <param name="name">Name of new parameter.</param>
        /// <param name="type">Parameter type.</param>
        /// <param name="defaultValue">Parameter default value.</param>
        /// <param name="controlType">Parameter controle type.</param>
        /// <param name="source">Parameter source.</param>
        /// <param name="show">Show parameter.</param>
        /// <param name="displayfiled">DisplayField name.</param>
        /// <param name="captionParameterList">CaptionList for parameter.</param>
        /// <returns>
        ///     An instance of a Parameter representing created parameter for a query.
        /// </returns>
        internal Parameter Insert(int id, string name, string type, string defaultValue, int controlType, string source, string displayfiled, bool show, CaptionParameterList captionParameterList)
        {
            // Unlike Add, Insert keeps the given Id and raises no change event, so loading from
            // XML does not mark the list as changed.
            Parameter param = new Parameter(id, name, type, defaultValue, controlType, source, displayfiled, show, captionParameterList);
            param.OnChanged += new EventHandler<System.EventArgs>(ChangeProp);
            list.Add(param);
            return param;
        }

        /// <summary>
        /// Convert paramter list to xml string.
        /// </summary>
        /// <returns>String represents list of parameters in xml format.</returns>
        internal string ConvertParameterListToXml()
        {
            // An empty list yields null rather than an empty parameters element; the reader treats
            // null and empty text as nothing to load.
            if (null != list && list.Count != 0)
            {
                StringBuilder strParameters = new StringBuilder();
                StringWriter swParameters = new StringWriter(strParameters);
                XmlTextWriter writerxmlParameters = new XmlTextWriter(swParameters);

                try
                {
                    writerxmlParameters.WriteStartElement("parameters");
                    for (int i = 0; i < list.Count; i++)
                    {
                        writerxmlParameters.WriteStartElement("parameter");
                        writerxmlParameters.WriteElementString("id", list[i].Id.ToString());
                        writerxmlParameters.WriteElementString("name", list[i].Name);
                        writerxmlParameters.WriteElementString("type", list[i].Type);
                        // DefaultValue must not be null here, since ToString is called on it.
                        writerxmlParameters.WriteElementString("defaultValue", list[i].DefaultValue.ToString());
                        writerxmlParameters.WriteElementString("controlType", list[i].ControlType.ToString());
                        writerxmlParameters.WriteElementString("source", list[i].Source);
                        writerxmlParameters.WriteElementString("displayField", list[i].DisplayField);
                        writerxmlParameters.WriteElementString("show", list[i].Show.ToString());
                        // The caption XML is written as element text, so it is escaped and comes
                        // back as text; a null Caption throws here.
                        writerxmlParameters.WriteElementString("captions", list[i].Caption.ConvertCaptionParameterToXml());
                        writerxmlParameters.WriteEndElement();
                    }
                    writerxmlParameters.WriteEndElement();
                }
                finally
                {
                    // Closing in finally keeps the writer and string writer from staying open when
                    // a write throws; the built string is read only after they are closed.
                    if (null != writerxmlParameters && writerxmlParameters.WriteState != WriteState.Closed)
                        writerxmlParameters.Close();

                    if (null != swParameters)
                        swParameters.Close();
                }

                return strParameters.ToString();
            }
            return null;
        }


        /// <summary>
        /// Convert xml string to parameter list.
        /// </summary>
        /// <param name="xmlSpParameters">String of xml with parameters.</param>
        internal void CovertXmlToParameterList(object xmlSpParameters)
        {
            if (null != xmlSpParameters && xmlSpParameters.ToString() != string.Empty)
            {
                XmlDataDocument xmlDataDocParameterList = new XmlDataDocument();
                using (XmlReader rdr = XmlReaderUtil.CreateSafeXmlReader(new StringReader(xmlSpParameters.ToString())))
                {
                    xmlDataDocParameterList.Load(rdr);
                }
                // Throws when the root element is not named parameters, since SelectSingleNode
                // then returns null.
                XmlNodeList list = xmlDataDocParameterList.SelectSingleNode("/parameters").ChildNodes;
                for (int k = 0; k < list.Count; k++)
                {
                    int id, controlType;
                    // Fields are read by child position, not by element name, so the order must
                    // match the writer: id, name, type, defaultValue, controlType, source,
                    // displayField, show, captions. An unparsable id or controlType becomes 0
                    // without error.
                    int.TryParse(list.Item(k).ChildNodes[0].InnerText, out id);
                    string name = list.Item(k).ChildNodes[1].InnerText;
                    string type = list.Item(k).ChildNodes[2].InnerText;
                    string defaultValue = list.Item(k).ChildNodes[3].InnerText;
                    int.TryParse(list.Item(k).ChildNodes[4].InnerText, out controlType);
                    string source = list.Item(k).ChildNodes[5].InnerText;
                    string displayField = list.Item(k).ChildNodes[6].InnerText;
                    // Convert.ToBoolean accepts only "True" or "False" in any case and throws on
                    // anything else, as written by Show.ToString.
                    Boolean show = Convert.ToBoolean(list.Item(k).ChildNodes[7].InnerText);

                    CaptionParameterList captionList = new CaptionParameterList();
                    // An older parameter element with only eight children gets an empty caption
                    // list instead of throwing.
                    if (list.Item(k).ChildNodes[8] != null)
                    {
                       captionList.CovertXmlToCaptionParameterList(list.Item(k).ChildNodes[8].InnerText);    
                    }
                    
                    Insert(id, name, type, defaultValue, controlType, source, displayField, show, captionList);
                }
            }
        }
    }
}

/*
 * Holds one query field as six strings and round-trips it through XML. ToXml writes a field
 * element with six attributes, and Create reads the same attribute names back through the helper;
 * the names must stay identical in both methods or a saved field loses values on load. Nothing
 * here parses the strings, so Selected, Length and Decimals carry text such as "True" or "10"
 * unchecked.
 */
using System.Xml;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
	/// <summary>
	/// Class for the RFC parameter TABLES definition
	/// </summary>
	internal class QueryFieldDefinition
	{
		/// <summary>
		/// Boolean text, not a bool; Create supplies bool.FalseString as its fallback.
		/// </summary>
		public string Selected;
		public string Name;
		public string Property;
		public string RFCType;
		public string Length;
		public string Decimals;

        /// <summary>
        /// Ctor
        /// </summary>
        public QueryFieldDefinition()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="selected"></param>
        /// <param name="name"></param>
        /// <param name="property"></param>
        /// <param name="rfcType"></param>
        /// <param name="length"></param>
        /// <param name="decimals"></param>
        public QueryFieldDefinition(string selected, string name, string property, string rfcType, string length, string decimals)
        {
            Selected = selected;
            Name = name;
            Property = property;
            RFCType = rfcType;
            Length = length;
            Decimals = decimals;
        }

		/// <summary>
		/// Serializes the definition in Xml
		/// </summary>
		/// <param name="writer"></param>
		public void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement("field");
			writer.WriteAttributeString("selected", Selected);
			writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("property", Property);
            writer.WriteAttributeString("rfcType", RFCType);
            writer.WriteAttributeString("length", Length);
            writer.WriteAttributeString("decimals", Decimals);
            writer.WriteEndElement();
		}

		public static QueryFieldDefinition Create(XmlNode node)
		{
			// Uses the parameterless constructor and an initializer; selected, rfcType, length and
			// decimals pass the fallbacks "False", "CHAR", "1" and "0" to the helper, while name
			// and property pass none.
			return new QueryFieldDefinition()
						{	Selected = Helper.GetXmlAttributeValue(node, "selected", bool.FalseString), 
							Name = Helper.GetXmlAttributeValue(node, "name"),
							Property = Helper.GetXmlAttributeValue(node, "property"),
                            RFCType = Helper.GetXmlAttributeValue(node, "rfcType", "CHAR"),
							Length = Helper.GetXmlAttributeValue(node, "length", "1"),
							Decimals = Helper.GetXmlAttributeValue(node, "decimals", "0")
						};
		}
	}
}

using System.Linq;
using System.Xml;
using SelleZo.Sequence.SAPConnector.Utility;
using SelleZo.Sequence.SAPConnector.ComponentModel;

namespace SelleZo.Sequence.SAPConnector.Models
{
	/// <summary>
	/// Defines the structure for the RFC parameter EXPORT and IMPORT
	/// </summary>
	internal class TableFieldDefinition
	{
		/// <summary>
		/// ABAP Name of the field
		/// </summary>
		public string Name;
		/// <summary>
		/// Proposed Member / Parameter name for the field
		/// </summary>
		public string MemberName;
		/// <summary>
		/// Data type of the field, mapped from ABAP
		/// </summary>
		public string DataType;
		/// <summary>
		/// Determines if the parameter is selected for use or not
		/// </summary>
		public string Selected;
		/// <summary>
		/// Holds an optional description of the parameter
		/// </summary>
		public string Description;

        /// <summary>
        /// Ctor
        /// </summary>
        public TableFieldDefinition()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="memberName"></param>
        /// <param name="dataType"></param>
        /// <param name="selected"></param>
        /// <param name="description"></param>
        public TableFieldDefinition(string name, string memberName, string dataType, string selected, string description)
        {
            Name = name;
            // Only this constructor converts the member name; Create assigns the raw attribute, so
            // a loaded name is used exactly as saved.
            MemberName = Helper.ConvertNameToValidIdentifier(memberName);
            DataType = dataType;
            Selected = selected;
            Description = description;
        }

		/// <summary>
		/// Serializes the definition in Xml
		/// </summary>
		/// <param name="writer"></param>
		public void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement("field");
			writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("memberName", MemberName);
			writer.WriteAttributeString("dataType", DataType);
			writer.WriteAttributeString("selected", Selected);
			writer.WriteAttributeString("description", Description);
			writer.WriteEndElement();
		}

		public static TableFieldDefinition Create(XmlNode node)
		{

			// Selected has no default here, unlike the other models, so a missing attribute leaves
			// it to the helper's result without a default.
			return new TableFieldDefinition(){ Name = Helper.GetXmlAttributeValue(node, "name"),
				 MemberName = Helper.GetXmlAttributeValue(node, "memberName"),
				 DataType = Helper.GetXmlAttributeValue(node, "dataType"),
				 Selected = Helper.GetXmlAttributeValue(node, "selected"),
				 Description = Helper.GetXmlAttributeValue(node, "description")};
		}
	}
}

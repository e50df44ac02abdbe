using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
	/// <summary>
	/// Defines the structure for the RFC parameter EXPORT and IMPORT
	/// </summary>
	internal class TableDefinition : DefinitionBase
	{
		/// <summary>
		/// Suffix of the generated list member, so a class "Order" gets a member "OrderList".
		/// </summary>
		private const string TableListExtra = "List";

		/// <summary>
		/// The name, located on all items
		/// </summary>
		public override string Name
		{ get; set; }

		/// <summary>
		/// The description, loacted on all items
		/// </summary>
		public override string Description
		{ get; set; }

		/// <summary>
		/// The definition type
		/// </summary>
		public override DefinitionType Type
		{
			get { return DefinitionType.Table; }
		}

		/// <summary>
		/// The name of the class that will be generated
		/// </summary>
		public string ClassName;

		/// <summary>
		/// String representation of the access modifier for the class tath will be generated
		/// </summary>
		public string AccessModifier;

		/// <summary>
		/// Custom Y function that will be used to fetch data from the table
		/// </summary>
		public string CustomFunction;

		/// <summary>
		/// Holds the collection of fields that this table type contains
		/// </summary>
		public List<TableFieldDefinition> Fields = new List<TableFieldDefinition>();

        /// <summary>
        /// Ctor
        /// </summary>
        public TableDefinition()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="className"></param>
        /// <param name="accessModifier"></param>
        /// <param name="customFunction"></param>
        /// <param name="description"></param>
        public TableDefinition(string id, string name, string className, string accessModifier, string customFunction, string description)
		: base(id)
        {
        	Name = name;
			ClassName = className;
			AccessModifier = accessModifier;
			CustomFunction = customFunction;
			Description = description;
        }

		/// <summary>
		/// Returns a collection of the ABAP Table names that are used
		/// in this structre.
		/// </summary>
		/// <returns>Always string containing the Table name</returns>
		public List<string> GetUsedABAPStructureNames()
		{
			return new List<string>() { Name };
		}

		/// <summary>
		/// Gets the object names that this definition will generate
		/// </summary>
		/// <returns>Always tow items</returns>
		public List<string> GetUsedObjectNames()
		{
			// Must match the names produced by the generators below: the class itself and the
			// class name with the "List" suffix.
			return new List<string>() { ClassName, ClassName + TableListExtra };
		}

		#region Generation Logic, CSharp

		/// <summary>
		/// Generates the Table class in C#3.5.
		/// </summary>
		/// <param name="reuseClasses"></param>
		/// <returns></returns>
		internal string ToCSharp(bool reuseClasses, Definitions definitions, Dictionary<string, string> generatedObjectMap, bool useMultibyteExtraction)
		{
			StringBuilder sb = new StringBuilder();
			Helper.WriteXmlCommentForCSharp(sb, Description, "\t\t");
			// The attribute is emitted only when it carries information: the table name when it
			// differs from the class name, the custom function when one is set. When the name
			// equals the class name and no function is set, no attribute is written.
			if (Name != ClassName && string.IsNullOrEmpty(CustomFunction))
			{
				sb.AppendFormat("\t\t[ERPTable(\"{0}\")]", Name).AppendLine();
			}
			else if (Name != ClassName && !string.IsNullOrEmpty(CustomFunction))
			{
				sb.AppendFormat("\t\t[ERPTable(\"{0}\", CustomFunctionName = \"{1}\")]", Name, CustomFunction).AppendLine();
			}
			else if (Name == ClassName && !string.IsNullOrEmpty(CustomFunction))
			{
				sb.AppendFormat("\t\t[ERPTable(CustomFunctionName = \"{0}\")]", CustomFunction).AppendLine();
			}

			// Written as a partial class, so generated members can be extended in other files.
			// AccessModifier must not be null here.
			sb.AppendFormat("\t\t{0} partial class {1}", AccessModifier.ToLower(), ClassName).AppendLine().AppendLine("\t\t{");
			foreach (TableFieldDefinition parameter in Fields)
			{
				// Selected is stored as a string and must parse as a boolean; a value other than
				// "True" or "False" makes Convert.ToBoolean throw, and null counts as false.
				if (Convert.ToBoolean(parameter.Selected))
				{
					sb.AppendLine();
					Helper.WriteXmlCommentForCSharp(sb, parameter.Description, "\t\t\t");
					// A column attribute is needed only when the member name differs from the
					// field name, as when the name had to be changed to a valid identifier.
					if (parameter.Name != parameter.MemberName)
					{
						sb.AppendFormat("\t\t\t[ERPColumn(\"{0}\")]", parameter.Name).AppendLine();
					}
					sb.AppendFormat("\t\t\tpublic {0} {1} {{ get; set; }}", Helper.GetTypeNameCSharp(parameter.DataType), parameter.MemberName).AppendLine();
				}
			}
			sb.AppendLine("\t\t}");

			// The list member sits outside the class just closed and is named class name plus
			// "List", matching GetUsedObjectNames.
			sb.AppendFormat("\r\n\t\t{0} ERPTable<{1}> {1}{2}", AccessModifier.ToLower(), ClassName, TableListExtra).AppendLine();
			sb.AppendLine("\t\t{");
			// The flag is written as a literal, so the multibyte setting is fixed at generation
			// time.
			sb.AppendFormat("\t\t\tget {{ return new ERPTable<{0}>(this, {1}); }}", ClassName, useMultibyteExtraction ? "true" : "false").AppendLine();
			sb.AppendLine("\t\t}");
			return sb.ToString();
		}

		#endregion

		#region Generation Logic, Visual Basic

		/// <summary>
		/// Generates the Table class in Visual Basic 9.0.
		/// </summary>
		/// <param name="reuseClasses"></param>
		/// <returns></returns>
		internal string ToVisualBasic(bool reuseClasses, Definitions definitions, Dictionary<string, string> generatedObjectMap, bool useMultibyteExtraction)
		{
			StringBuilder sb = new StringBuilder();
			Helper.WriteXmlCommentForVisualBasic(sb, Description, "\t\t");
			// Same attribute rules as the C# output; the trailing " _" continues the line onto the
			// class declaration in Visual Basic.
			if (Name != ClassName && string.IsNullOrEmpty(CustomFunction))
			{
				sb.AppendFormat("\t\t<ERPTable(\"{0}\")> _", Name).AppendLine();
			}
			else if (Name != ClassName && !string.IsNullOrEmpty(CustomFunction))
			{
				sb.AppendFormat("\t\t<ERPTable(\"{0}\", CustomFunctionName := \"{1}\")> _", Name, CustomFunction).AppendLine();
			}
			else if (Name == ClassName && !string.IsNullOrEmpty(CustomFunction))
			{
				sb.AppendFormat("\t\t<ERPTable(CustomFunctionName := \"{0}\")> _", CustomFunction).AppendLine();
			}
			sb.AppendFormat("\t\tPartial {0} Class {1}", Helper.GetAccessModifierVisualBasic(AccessModifier), ClassName).AppendLine().AppendLine();

			// Backing fields are written first in a separate pass, because Visual Basic 9.0 has no
			// auto-implemented properties.
			foreach (TableFieldDefinition parameter in Fields)
			{
				if (Convert.ToBoolean(parameter.Selected))
				{
					sb.AppendFormat("\t\t\tPrivate _{0} As {1}", parameter.MemberName, Helper.GetTypeNameVisualBasic(parameter.DataType)).AppendLine();
				}
			}

			sb.AppendLine();
			foreach (TableFieldDefinition parameter in Fields)
			{
				if (Convert.ToBoolean(parameter.Selected))
				{
					Helper.WriteXmlCommentForVisualBasic(sb, parameter.Description, "\t\t\t");
					if (parameter.Name != parameter.MemberName)
					{
						sb.AppendFormat("\t\t\t<ERPColumn(\"{0}\")> _", parameter.Name).AppendLine();
					}
					sb.AppendFormat("\t\t\tPublic Property {0}() As {1}", parameter.MemberName, Helper.GetTypeNameVisualBasic(parameter.DataType)).AppendLine();
					sb.AppendLine("\t\t\t\tGet");
					sb.AppendFormat("\t\t\t\t\tReturn _{0}", parameter.MemberName).AppendLine();
					sb.AppendLine("\t\t\t\tEnd Get");
					sb.AppendFormat("\t\t\t\tSet(ByVal value As {0})", Helper.GetTypeNameVisualBasic(parameter.DataType)).AppendLine();
					sb.AppendFormat("\t\t\t\t\t_{0} = value", parameter.MemberName).AppendLine();
					sb.AppendLine("\t\t\t\tEnd Set");
					sb.AppendLine("\t\t\tEnd Property");
					sb.AppendLine();
				}
			}

			sb.AppendLine("\t\tEnd Class").AppendLine();
			// Uses the literal "List" rather than TableListExtra; both must stay the same for the
			// names to agree.
			sb.AppendFormat("\t\tPublic ReadOnly Property {0}List() As ERPTable(Of {0})", ClassName).AppendLine();
			sb.AppendLine("\t\t\tGet");
			sb.AppendFormat("\t\t\t\tReturn New ERPTable(Of {0})(Me, {1})", ClassName, useMultibyteExtraction ? "True" : "False").AppendLine();
			sb.AppendLine("\t\t\tEnd Get");
			sb.AppendLine("\t\tEnd Property");

			sb.AppendLine();
			return sb.ToString();
		}

		#endregion

		/// <summary>
		/// Serializes the definition in Xml
		/// </summary>
		/// <param name="writer"></param>
		public void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement("table");
			writer.WriteAttributeString("id", Id);
			writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("className", ClassName);
			writer.WriteAttributeString("accessModifier", AccessModifier);
			writer.WriteAttributeString("customFunction", CustomFunction);
			writer.WriteAttributeString("description", Description);
			writer.WriteStartElement("fields");
			foreach (TableFieldDefinition field in Fields)
			{
                field.ToXml(writer);
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

        /// <summary>
        /// Serializes the definition in Xml
        /// </summary>
        public string ToXml()
        {
            System.IO.StringWriter sw = new System.IO.StringWriter();
            // Indented output; no XML declaration is written because the writer never calls
            // WriteStartDocument.
            System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(sw);
            writer.Formatting = System.Xml.Formatting.Indented;
            ToXml(writer);
            return sw.ToString();
        }

		public static TableDefinition Create(string xml)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.LoadXml(xml);
			return Create(doc.DocumentElement);
		}

		public static TableDefinition Create(XmlNode node)
		{
			// A missing id gets a fresh 32-character hex GUID, so loading the same XML twice
			// yields different ids when the id attribute is absent.
			TableDefinition def = new TableDefinition(
							Helper.GetXmlAttributeValue(node, "id", Guid.NewGuid().ToString("N")),
							Helper.GetXmlAttributeValue(node, "name"),
							Helper.GetXmlAttributeValue(node, "className"),
							Helper.GetXmlAttributeValue(node, "accessModifier", "public"),
							Helper.GetXmlAttributeValue(node, "customFunction", string.Empty),
							Helper.GetXmlAttributeValue(node, "description", string.Empty)
							);

			foreach (XmlNode fieldNode in node.SelectNodes("fields/field"))
			{
				def.Fields.Add(TableFieldDefinition.Create(fieldNode));
			}

			return def;
		}
	}
}

/*
 * Models a select option and its ranges and round-trips both through XML. ToXml writes a
 * selectOption element with five attributes and a nested ranges element holding one range element
 * per entry, and Create rebuilds the option from the same shape, reading ranges only from the
 * ranges/range path beneath the node. Variable is normalized in its setter, so values passed to
 * the constructor or loaded from XML are cleaned the same way.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
	/// <summary>
	/// Defines the structure for the RFC parameter TABLES
	/// </summary>
	internal class SelectOptionDefinition
	{
		public string Name;
		public string Description;
		public string Selected;
		public string Passed;

		string _variable;
		public string Variable
		{
			get
			{
				return _variable;
			}
			set
			{
				// Null or empty becomes string.Empty, and every "$" and "-" becomes "_", so
				// "S$MAT-NR" is stored as "S_MAT_NR"; once set, the getter never returns null.
				_variable = string.IsNullOrEmpty(value) ? string.Empty : value.Replace("$", "_").Replace("-", "_");
			}
		}

		/// <summary>
		/// Coolection that holds the range records
		/// </summary>
		public List<SelectOptionRangeDefinition> Ranges = new List<SelectOptionRangeDefinition>();

        /// <summary>
        /// Ctor
        /// </summary>
        public SelectOptionDefinition()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="selected"></param>
        /// <param name="passed"></param>
        /// <param name="variable"></param>
        public SelectOptionDefinition(string name, string description, string selected, string passed, string variable)
        {
            Name = name;
            Description = description;
            Selected = selected;
            Passed = passed;
            Variable = variable;
        }

		/// <summary>
		/// Serializes the definition in Xml
		/// </summary>
		/// <param name="writer"></param>
		public void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement("selectOption");
			writer.WriteAttributeString("name", Name);
			// All attributes are written as they stand; the writer escapes them.
			writer.WriteAttributeString("description", Description);
			writer.WriteAttributeString("selected", Selected);
			writer.WriteAttributeString("passed", Passed);
			writer.WriteAttributeString("variable", Variable);
			// The ranges element is written even when Ranges is empty, so the output always has
			// the shape Create reads.
			writer.WriteStartElement("ranges");
			foreach (SelectOptionRangeDefinition range in Ranges)
			{
				range.ToXml(writer);
			}
			// Closes ranges, then selectOption; the order must mirror the two WriteStartElement
			// calls above.
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		public static SelectOptionDefinition Create(XmlNode node)
		{
			SelectOptionDefinition option = new SelectOptionDefinition();
			option.Name = Helper.GetXmlAttributeValue(node, "name");
			option.Description = Helper.GetXmlAttributeValue(node, "description");
			// Selected and passed fall back to bool.FalseString through the helper; name,
			// description and variable get no fallback.
			option.Selected = Helper.GetXmlAttributeValue(node, "selected", bool.FalseString);
			option.Passed = Helper.GetXmlAttributeValue(node, "passed", bool.FalseString);
			// Goes through the Variable setter, so the "$" and "-" replacement also applies to
			// loaded XML.
			option.Variable = Helper.GetXmlAttributeValue(node, "variable");
			// Relative path: only range elements under a direct ranges child are read, in document
			// order, and appended to the list the field initializer created.
			foreach (XmlNode rangeNode in node.SelectNodes("ranges/range"))
			{
				option.Ranges.Add(SelectOptionRangeDefinition.Create(rangeNode));
			}

			return option;
		}
	}

	/// <summary>
	/// One range entry of a select option: four strings written and read as lowercase attributes,
	/// so "lowvalue" and "highvalue" must match between ToXml and Create.
	/// </summary>
	internal class SelectOptionRangeDefinition
	{
		public string Sign;
		public string Option;
		public string LowValue;
		public string HighValue;

        /// <summary>
        /// Ctor
        /// </summary>
        public SelectOptionRangeDefinition()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="sign"></param>
        /// <param name="option"></param>
        /// <param name="lowValue"></param>
        /// <param name="highValue"></param>
        public SelectOptionRangeDefinition(string sign, string option, string lowValue, string highValue)
        {
            Sign = sign;
            Option = option;
            LowValue = lowValue;
            HighValue = highValue;
        }

		/// <summary>
		/// Serializes the definition in Xml
		/// </summary>
		/// <param name="writer"></param>
		public void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement("range");
			writer.WriteAttributeString("sign", Sign);
			writer.WriteAttributeString("option", Option);
			writer.WriteAttributeString("lowvalue", LowValue);
			writer.WriteAttributeString("highvalue", HighValue);
			writer.WriteEndElement();
		}

		public static SelectOptionRangeDefinition Create(XmlNode node)
		{
			SelectOptionRangeDefinition range = new SelectOptionRangeDefinition();
			range.Sign = Helper.GetXmlAttributeValue(node, "sign");
			range.Option = Helper.GetXmlAttributeValue(node, "option");
			range.LowValue = Helper.GetXmlAttributeValue(node, "lowvalue");
			range.HighValue = Helper.GetXmlAttributeValue(node, "highvalue");
			return range;
		}
	}
}

/*
 * Defines XML-serializable descriptions of cube measures, dimensions with their properties,
 * variables and variable ranges. Each class pairs a ToXml method, which writes one element with
 * its fields as attributes, with a static Create that reads the same attribute names back from an
 * XmlNode, so documents written here can be loaded again. Dimensions and variables own child
 * lists, which they write inside properties and ranges wrapper elements and rebuild by selecting
 * those paths. Flags and types stay strings such as "False" and "String". Every Variable property
 * normalises its value through Helper.ConvertNameToValidIdentifier.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
    /// <summary>
    /// Holds one measure's attributes as plain strings. Selected and DataType carry text such as
    /// "False" or "String" rather than bool or type values.
    /// </summary>
    class BWCubeMeasureDefinition
    {
        public string Name;
        public string UniqueName;
        public string Caption;
        public string Selected;
        public string DataType;
        private string _variable;
        /// <summary>
        /// Any non-empty value passes through Helper.ConvertNameToValidIdentifier before it is
        /// stored, including values set by the constructor and by Create's object initializer. Null
        /// and empty both become string.Empty, so once the property has been set the getter never
        /// returns null.
        /// </summary>
        public string Variable
        {
            get { return _variable; }
            set { _variable = string.IsNullOrEmpty(value) ? string.Empty : SelleZo.Sequence.SAPConnector.Utility.Helper.ConvertNameToValidIdentifier(value); }
        }

        public BWCubeMeasureDefinition()
        {
        }

        public BWCubeMeasureDefinition(string name, string uniqueName, string caption, string selected, string variable, string dataType)
        {
            this.Name = name;
            this.UniqueName = uniqueName;
            this.Caption = caption;
            this.Selected = selected;
            this.DataType = dataType;
            this.Variable = variable;
        }

        /// <summary>
        /// Emits a single measure element whose attribute names match those Create reads. Variable
        /// is written in its already converted form.
        /// </summary>
        public void ToXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("measure");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("uniqueName", UniqueName);
            // All attributes, the caption included, are written as held; the writer escapes them.
            writer.WriteAttributeString("caption", Caption);
            writer.WriteAttributeString("selected", Selected);
            writer.WriteAttributeString("dataType", DataType);
            writer.WriteAttributeString("variable", Variable);
            writer.WriteEndElement();

        }

        /// <summary>
        /// Reads the attributes that ToXml writes. GetXmlAttributeValue is given "False" and
        /// "String" as defaults for selected and dataType, while the other attributes get no
        /// default. Because Variable is assigned through its property, the value read passes
        /// through the conversion once more.
        /// </summary>
        public static BWCubeMeasureDefinition Create(System.Xml.XmlNode node)
        {
            return new BWCubeMeasureDefinition
            {
                Name = Helper.GetXmlAttributeValue(node, "name"),
                UniqueName = Helper.GetXmlAttributeValue(node, "uniqueName"),
                Caption = Helper.GetXmlAttributeValue(node, "caption"),
                Selected = Helper.GetXmlAttributeValue(node, "selected","False"),
                DataType = Helper.GetXmlAttributeValue(node, "dataType", "String"),
                Variable = Helper.GetXmlAttributeValue(node, "variable")
            };
        }


    }

    /// <summary>
    /// Has the same attribute set as a measure, plus an owned list of property definitions that is
    /// nested under a properties child element in XML.
    /// </summary>
    class BWCubeDimensionDefinition
    {
        public string Name;
        public string UniqueName;
        public string Caption;
        public string Selected;
        public string DataType;
        private string _variable;
        public string Variable
        {
            get { return _variable; }
            set { _variable = string.IsNullOrEmpty(value) ? string.Empty : SelleZo.Sequence.SAPConnector.Utility.Helper.ConvertNameToValidIdentifier(value); }
        }

        /// <summary>
        /// Initialised at construction, so ToXml and Create can use it without a null check.
        /// Callers add items to it directly.
        /// </summary>
        public List<BWCubeDimensionPropertyDefinition> Properties = new List<BWCubeDimensionPropertyDefinition>();

        public BWCubeDimensionDefinition()
        {
        }

        public BWCubeDimensionDefinition(string name, string uniqueName, string caption, string selected, string variable, string dataType)
        {
            this.Name = name;
            this.UniqueName = uniqueName;
            this.Caption = caption;
            this.Selected = selected;
            this.DataType = dataType;
            this.Variable = variable;
        }

        public void ToXml(System.Xml.XmlWriter writer)
        {

            writer.WriteStartElement("dimension");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("uniqueName", UniqueName);
            writer.WriteAttributeString("caption", Caption);
            writer.WriteAttributeString("selected", Selected);
            writer.WriteAttributeString("dataType", DataType);
            writer.WriteAttributeString("variable", Variable);
            // The properties wrapper is written even when the list is empty, which keeps it
            // matching the path Create selects on.
            writer.WriteStartElement("properties");
            foreach (BWCubeDimensionPropertyDefinition property in Properties)
            {
                property.ToXml(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        public static BWCubeDimensionDefinition Create(System.Xml.XmlNode node)
        {
            BWCubeDimensionDefinition item = new BWCubeDimensionDefinition();

            item.Name = Helper.GetXmlAttributeValue(node, "name");
            item.UniqueName = Helper.GetXmlAttributeValue(node, "uniqueName");
            item.Caption = Helper.GetXmlAttributeValue(node, "caption");
            item.Selected = Helper.GetXmlAttributeValue(node, "selected", "False");
            item.DataType = Helper.GetXmlAttributeValue(node, "dataType", "String");
            item.Variable = Helper.GetXmlAttributeValue(node, "variable");

            // The relative path only matches property elements under a direct properties child of
            // this node. A dimension without them ends up with an empty list.
            foreach (XmlNode propertyNode in node.SelectNodes("properties/property"))
            { 
                item.Properties.Add(BWCubeDimensionPropertyDefinition.Create(propertyNode));
            }
            return item;
        }
    }

    /// <summary>
    /// Like a measure but without UniqueName. It is written only inside a dimension's properties
    /// element.
    /// </summary>
    class BWCubeDimensionPropertyDefinition
    {
        public string Name;
        public string Caption;
        public string Selected;
        public string DataType;
        private string _variable;
        public string Variable
        {
            get { return _variable; }
            set { _variable = string.IsNullOrEmpty(value) ? string.Empty : SelleZo.Sequence.SAPConnector.Utility.Helper.ConvertNameToValidIdentifier(value); }
        }

        public BWCubeDimensionPropertyDefinition()
        {
        }

        public BWCubeDimensionPropertyDefinition(string name, string caption, string selected, string variable, string dataType)
        {
            this.Name = name;
            this.Caption = caption;
            this.Selected = selected;
            this.DataType = dataType;
            this.Variable = variable;
        }

        public void ToXml(System.Xml.XmlWriter writer)
        {

            writer.WriteStartElement("property");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("caption", Caption);
            writer.WriteAttributeString("selected", Selected);
            writer.WriteAttributeString("dataType", DataType);
            writer.WriteAttributeString("variable", Variable);
            writer.WriteEndElement();
        }

        public static BWCubeDimensionPropertyDefinition Create(System.Xml.XmlNode node)
        {
            return new BWCubeDimensionPropertyDefinition
            {
                Name = Helper.GetXmlAttributeValue(node, "name"),
                Caption = Helper.GetXmlAttributeValue(node, "caption"),
                Selected = Helper.GetXmlAttributeValue(node, "selected", "False"),
                DataType = Helper.GetXmlAttributeValue(node, "dataType", "String"),
                Variable = Helper.GetXmlAttributeValue(node, "variable")
            };
        }
    }

    /// <summary>
    /// Describes a variable with string flags, a SingleRange for simple selection types, and a
    /// Ranges list that is always written under a ranges element.
    /// </summary>
    class BWCubeVariableDefinition
    {
        public string Name;
        public string Caption;
        public string SelectionType;
        public string Required;
        public string Selected;
        public string Passed;
        private string _variable;
        public string Variable
        {
            get { return _variable; }
            set { _variable = string.IsNullOrEmpty(value) ? string.Empty : SelleZo.Sequence.SAPConnector.Utility.Helper.ConvertNameToValidIdentifier(value); }
        }



        /// <summary>
        /// Holds the one sign, option, low and high set used when SelectionType is neither
        /// "Complex" nor "MultipleSingle". For those two types it is neither written nor read, and
        /// only Ranges is serialized.
        /// </summary>
        public BWCubeVariableRangeDefinition SingleRange = new BWCubeVariableRangeDefinition();
        public List<BWCubeVariableRangeDefinition> Ranges = new List<BWCubeVariableRangeDefinition>();

        /// <summary>
        /// Defaults the single range to Include and EQUALS. LowValue and HighValue stay null until
        /// they are set.
        /// </summary>
        public BWCubeVariableDefinition()
        {
            SingleRange.Sign = "Include";
            SingleRange.Option = "EQUALS";
        }

        /// <summary>
        /// This constructor does not chain to the default one, so it repeats the Include and EQUALS
        /// defaults itself. Variable starts as the converted form of name, and Selected and Passed
        /// start as "False".
        /// </summary>
        public BWCubeVariableDefinition(string name, string caption, string selectionType,string required )
        {
            this.Name = name;
            this.Caption = caption;
            this.SelectionType = selectionType;
            this.Required = required;
            this.Selected = "False";
            this.Variable = name;
            this.Selected = "False";
            this.Passed = "False";
            this.SingleRange.Sign = "Include";
            this.SingleRange.Option = "EQUALS";
        }

        public void ToXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("variable");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("caption", Caption);
            writer.WriteAttributeString("selectionType", SelectionType);
            writer.WriteAttributeString("required", Required);
            writer.WriteAttributeString("selected", Selected);
            writer.WriteAttributeString("passed", Passed);
            writer.WriteAttributeString("variable", Variable);
            // Example: SelectionType "Single" (or null) writes the rangeSign, rangeOption,
            // rangeLowValue and rangeHighValue attributes, while "Complex" writes none of them.
            // This condition must stay identical to the one in Create, or attributes would be
            // written but dropped on reading, or missing ones defaulted.
            if (SelectionType != "Complex" && SelectionType != "MultipleSingle")
            {
                writer.WriteAttributeString("rangeSign", SingleRange.Sign);
                writer.WriteAttributeString("rangeOption", SingleRange.Option);
                writer.WriteAttributeString("rangeLowValue", SingleRange.LowValue);
                writer.WriteAttributeString("rangeHighValue", SingleRange.HighValue);
            }
            writer.WriteStartElement("ranges");
            foreach (BWCubeVariableRangeDefinition range in Ranges)
            {
                range.ToXml(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();

        }

        public static BWCubeVariableDefinition Create(System.Xml.XmlNode node)
        {
            BWCubeVariableDefinition item = new BWCubeVariableDefinition();
            item.Name = Helper.GetXmlAttributeValue(node, "name");
            item.Caption = Helper.GetXmlAttributeValue(node, "caption");
            item.SelectionType = Helper.GetXmlAttributeValue(node, "selectionType");
            item.Required = Helper.GetXmlAttributeValue(node, "required", "False");
            item.Selected = Helper.GetXmlAttributeValue(node, "selected", "False");
            item.Passed = Helper.GetXmlAttributeValue(node, "passed", "False");
            item.Variable = Helper.GetXmlAttributeValue(node, "variable");
            // Mirrors the condition in ToXml. For "Complex" and "MultipleSingle" the single range
            // keeps the constructor's Include and EQUALS with null bounds.
            if (item.SelectionType != "Complex" && item.SelectionType != "MultipleSingle")
            {
                item.SingleRange.Sign = Helper.GetXmlAttributeValue(node, "rangeSign", "Include");
                item.SingleRange.Option = Helper.GetXmlAttributeValue(node, "rangeOption", "EQUALS");
                item.SingleRange.LowValue = Helper.GetXmlAttributeValue(node, "rangeLowValue", string.Empty);
                item.SingleRange.HighValue = Helper.GetXmlAttributeValue(node, "rangeHighValue", string.Empty);
            }
            foreach (XmlNode rangeNode in node.SelectNodes("ranges/range"))
            { 
                item.Ranges.Add(BWCubeVariableRangeDefinition.Create(rangeNode));
            }
            return item;
        }

    }

    /// <summary>
    /// One sign, option, low and high selection row, written as a range element. Its attribute
    /// names lowvalue and highvalue are all lower case, and Create reads exactly those names with
    /// no defaults.
    /// </summary>
    class BWCubeVariableRangeDefinition
    {
        public string Sign;
        public string Option;
        public string LowValue;
        public string HighValue;


        public BWCubeVariableRangeDefinition()
        {
        }

        public BWCubeVariableRangeDefinition(string sign, string option, string lowValue, string highValue)
        {
            this.Sign = sign;
            this.Option = option;
            this.LowValue = lowValue;
            this.HighValue = highValue;
        }

        public void ToXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("range");
            writer.WriteAttributeString("sign", Sign);
            writer.WriteAttributeString("option", Option);
            writer.WriteAttributeString("lowvalue", LowValue);
            writer.WriteAttributeString("highvalue", HighValue);
            writer.WriteEndElement();

        }

        public static BWCubeVariableRangeDefinition Create(System.Xml.XmlNode node)
        {
            return new BWCubeVariableRangeDefinition
            {
                Sign = Helper.GetXmlAttributeValue(node, "sign"),
                Option = Helper.GetXmlAttributeValue(node, "option"),
                LowValue = Helper.GetXmlAttributeValue(node, "lowvalue"),
                HighValue = Helper.GetXmlAttributeValue(node, "highvalue")
            };
        }
    }
}

/*
 * Converts the non-mapped properties of a property bag to and from an XML fragment rooted at a
 * Properties element. SerializeProperties writes each listed, non-null value together with its
 * type name. DeserializeProperties reads child elements back, resolves each one's type and stores
 * the value through the bag's Set. Values that are collections of workflow elements have their
 * items read in a nested pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Class serializes Entity properties to XML and deserializes XML to Entity properties.
    /// </summary>
    internal class EntityPropertiesSerializer
    {
        internal string SerializeProperties(IPropertyBag bag, IEnumerable<string> getters)
        {
            Guard.ArgumentNotNull("bag", bag);

            var element = new XmlQualifiedName("Properties", XmlWorkflowElementSerializer.NamespaceURI);
            StringBuilder output = new StringBuilder();
            var serializer = new XmlWorkflowElementSerializerInternal();
            // Writing the type of each property lets DeserializeProperties resolve the type again
            // from the type attribute.
            serializer.Options.IncludePropertiesType = true;
            serializer.Options.SkipNotLoadedItems = true;

            using (var writer = XmlWriter.Create(output))
            {
                writer.WriteStartElement(element.Name, element.Namespace);

                foreach (string p in getters)
                {
                    var val = bag.Get(p);
                    // Null values and persisted bags, elements or element collections are left
                    // out. Such values therefore vanish after a round trip.
                    if (val != null && !(val is IPersistedPropertyBag) && !(val is IPersistedWorkflowElement) && !(val is IPersistedWorkflowElementCollection))
                        serializer.SerializeProperty(writer, p, bag.Get(p).GetType(), bag.Get(p));
                }

                writer.WriteEndElement();
            }

            return output.ToString();
        }

        internal void DeserializeProperties(string propertiesString, IPropertyBag bag)
        {
            var serializer = new XmlWorkflowElementSerializerInternal();

            using (var reader = new StringReader(propertiesString))
            using (var xmlReader = XmlReaderUtil.CreateSafeXmlReader(reader))
            {
                xmlReader.MoveToContent();

                var parentPropertyName = xmlReader.Name;

                var itemType = string.Empty;
                var propertyName = string.Empty;

                // Steps from the root into its first child. If the root is an empty element this
                // reaches the end of input, and nothing is set.
                xmlReader.Read();

                if (xmlReader.EOF)
                    return;

                do
                {
                    // When an element has no type attribute, itemType keeps the previous element's
                    // type. For the first element it stays empty.
                    if (xmlReader.MoveToAttribute("type"))
                    {
                        itemType = xmlReader.Value;
                        xmlReader.MoveToElement();
                    }

                    object value;

                    var type = XmlWorkflowElementSerializerInternal.ResolveTypeInternal(itemType);
                    propertyName = xmlReader.Name;
                    value = serializer.DeserializeProperty(xmlReader, propertyName, type, null);

                    if (value is IWorkflowElementCollection)
                    {
                        var list = (System.Collections.IList)((IWorkflowElementCollection)value).CreateInnerCollection();
                        if (!xmlReader.IsEmptyElement)
                            GetWorkflowElementCollectionItems(xmlReader, propertyName, list, serializer);
                        else
                            xmlReader.Read();
                        ((IWorkflowElementCollection)value).Load(list);
                    }
                    // For an EntityBase bag, Set sends mapped names to the materializer and all
                    // others to the extended properties.
                    bag.Set(propertyName, value);
                }

                while (xmlReader.Name != parentPropertyName && !xmlReader.EOF);
            }
        }

        private void GetWorkflowElementCollectionItems(XmlReader reader, string parentPropertyName,
                System.Collections.IList items, XmlWorkflowElementSerializerInternal serializer)
        {
            string itemType = string.Empty;
            string itemInnerPropertyName = string.Empty;

            // Reads past the collection's start tag, then reads one item per pass until the end
            // tag that carries the collection's name.
            reader.Read();

            do
            {
                if (reader.MoveToAttribute("type"))
                {
                    itemType = reader.Value;
                    reader.MoveToElement();
                }
                itemInnerPropertyName = reader.Name;

                object elementItem;

                Type type = XmlWorkflowElementSerializerInternal.ResolveTypeInternal(itemType);
                elementItem = serializer.DeserializeProperty(reader, itemInnerPropertyName, type, null);

                items.Add(elementItem);
            }
            while (reader.Name != parentPropertyName && !reader.EOF);

            // Consumes the collection's end tag so that the caller's loop resumes at the next
            // sibling property.
            reader.Read();
        }
    }
}

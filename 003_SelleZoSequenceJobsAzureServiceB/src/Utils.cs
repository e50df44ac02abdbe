/*
 * Converts a dictionary to an XML string and back. DictionaryToXml writes each entry as an "item"
 * element under an "items" root, with key and value stored as string attributes. DictionaryFromXml
 * reads those elements and rebuilds a dictionary, turning the strings back into typed keys and
 * values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    internal static class Utils
    {
        private const string DictionarySerializeItemsTitle = "items";
        private const string DictionarySerializeItemTitle = "item";
        private const string DictionarySerializeItemKeyTitle = "Key";
        private const string DictionarySerializeItemValueTitle = "Value";

        public static string DictionaryToXml<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
        {
            XDocument messagePropertiesDoc = new XDocument();
            XElement messagePropertiesElem = new XElement(DictionarySerializeItemsTitle);
            messagePropertiesDoc.Add(messagePropertiesElem);

            foreach (TKey key in dictionary.Keys)
            {
                XElement messageProperty = new XElement(DictionarySerializeItemTitle, 
                    new XAttribute(DictionarySerializeItemKeyTitle, key.ToString()),
                    new XAttribute(DictionarySerializeItemValueTitle, dictionary[key].ToString()));

                messagePropertiesElem.Add(messageProperty);
            }

            return messagePropertiesDoc.ToString();
        }

        public static Dictionary<TKey, TValue> DictionaryFromXml<TKey, TValue>(string xml, Func<string, TValue> valueConvertor = null)
        {
            Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

            // Descendants matches "item" elements at any depth, not only direct children of the
            // root.
            System.Collections.Generic.IEnumerable<XElement> messageProperties = XDocument.Parse(xml).Descendants(DictionarySerializeItemTitle);
            
            TKey key = default(TKey);
            TValue value = default(TValue);

            foreach (XElement messageProp in messageProperties)
            {
                
                // The dynamic cast converts the attribute string to TKey at runtime; it works when
                // TKey is string but throws for types with no conversion from string, such as int.
                key = (TKey)(dynamic)messageProp.Attribute(DictionarySerializeItemKeyTitle).Value;

                // A converter lets callers parse value strings, e.g. int.Parse turning "5" into 5,
                // where the dynamic cast would fail.
                if (valueConvertor != null)
                {
                    value = valueConvertor.Invoke(messageProp.Attribute(DictionarySerializeItemValueTitle).Value);
                }
                else
                {
                    value = (TValue)(dynamic)messageProp.Attribute(DictionarySerializeItemValueTitle).Value;
                }

                // Add throws on a duplicate key, so two items sharing a key stop the whole parse.
                dictionary.Add(key, value);
            }

            return dictionary;

        }
    }
}

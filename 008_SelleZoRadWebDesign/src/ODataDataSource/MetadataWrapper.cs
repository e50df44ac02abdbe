using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SelleZo.Rad.Web.Design.ODataDataSource
{
    /// <summary>
    /// The entity model of an OData service read from its metadata document (EDMX/CSDL, any
    /// version): the entity types, their properties, and the entity set that holds each type.
    /// A document that cannot be read raises ParseException and leaves the model empty.
    /// </summary>
    public class MetadataWrapper
    {
        private readonly List<string> entityTypes = new List<string>();
        private readonly Dictionary<string, string[]> fieldsByType = new Dictionary<string, string[]>();
        private readonly Dictionary<string, string> setByType = new Dictionary<string, string>();

        public event UnhandledExceptionEventHandler ParseException;

        /// <summary>The names of the entity types, in document order.</summary>
        public string[] EntityTypes
        {
            get { return entityTypes.ToArray(); }
        }

        /// <summary>Reads the metadata document.</summary>
        public void LoadData(string metadata)
        {
            entityTypes.Clear();
            fieldsByType.Clear();
            setByType.Clear();
            XDocument document;
            try
            {
                document = XDocument.Parse(metadata);
            }
            catch (XmlException ex)
            {
                if (ParseException != null)
                {
                    ParseException(this, new UnhandledExceptionEventArgs(ex, false));
                }
                return;
            }
            foreach (XElement entityType in document.Descendants().Where(e => e.Name.LocalName == "EntityType"))
            {
                string name = (string)entityType.Attribute("Name");
                if (string.IsNullOrEmpty(name) || fieldsByType.ContainsKey(name))
                {
                    continue;
                }
                entityTypes.Add(name);
                fieldsByType[name] = entityType.Elements()
                    .Where(e => e.Name.LocalName == "Property")
                    .Select(e => (string)e.Attribute("Name"))
                    .Where(n => !string.IsNullOrEmpty(n))
                    .ToArray();
            }
            foreach (XElement entitySet in document.Descendants().Where(e => e.Name.LocalName == "EntitySet"))
            {
                string setName = (string)entitySet.Attribute("Name");
                string typeName = (string)entitySet.Attribute("EntityType");
                if (string.IsNullOrEmpty(setName) || string.IsNullOrEmpty(typeName))
                {
                    continue;
                }
                string shortType = typeName.Substring(typeName.LastIndexOf('.') + 1);
                if (!setByType.ContainsKey(shortType))
                {
                    setByType[shortType] = setName;
                }
            }
        }

        /// <summary>The property names of an entity type (none for an unknown type).</summary>
        public string[] GetFieldsByType(string entityType)
        {
            string[] fields;
            return entityType != null && fieldsByType.TryGetValue(entityType, out fields) ? fields : new string[0];
        }

        /// <summary>The entity set that holds the entity type, or null.</summary>
        public string GetSetByModel(string entityType)
        {
            string set;
            return entityType != null && setByType.TryGetValue(entityType, out set) ? set : null;
        }
    }
}

/*
 * Maps the webServicePath configuration element to a collection of path entries through the
 * System.Configuration element model. Each entry is keyed by its path, so two entries with the
 * same path collide as duplicate keys. An entry without the required path attribute is a
 * configuration error.
 */
using System.Configuration;

namespace SelleZo.Sequence.Activities.SharePoint.Configuration
{
    /// <summary>
    /// The SharePoint 2007 settings (section "sequence.engine/sharePoint2007"): the addresses of the
    /// metadata reader services the designer offers for a listener connection.
    /// <code>&lt;sharePoint2007&gt;&lt;webServicePath&gt;&lt;add path="http://server/_vti_bin/MetadataReader.asmx" /&gt;&lt;/webServicePath&gt;&lt;/sharePoint2007&gt;</code>
    /// </summary>
    public sealed class SharePoint2007ConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("webServicePath")]
        [ConfigurationCollection(typeof(PathElement))]
        public PathElementCollection WebServicePath
        {
            // The base indexer returns the collection created for the declared property, so the
            // cast matches its type.
            get { return (PathElementCollection)base["webServicePath"]; }
        }
    }

    public sealed class PathElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new PathElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The path doubles as the key that the base collection uses for add, remove and
            // duplicate handling.
            return ((PathElement)element).Path;
        }
    }

    public sealed class PathElement : ConfigurationElement
    {
        [ConfigurationProperty("path", IsRequired = true, IsKey = true)]
        public string Path
        {
            get { return (string)base["path"]; }
            set { base["path"] = value; }
        }
    }
}

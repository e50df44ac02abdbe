/*
 * Reads a configuration section that lists Active Directory attribute names. The section holds one
 * default collection whose entries each carry a single required ADAttributeName. The collection
 * builds these entries, keys them by that name, and supports lookup by position or by name, plus a
 * membership test.
 */
using System.Configuration;

namespace SelleZo.Sequence.Toolkit.Configuration
{
    public class LDAPQueryTesterConfig : System.Configuration.ConfigurationSection
    {
		/// <summary>
		/// Because this is the default collection, ADAttribute entries sit directly inside the
		/// section element rather than under a named child.
		/// </summary>
		[ConfigurationProperty("ADAttributes", IsDefaultCollection = true)]
		public ADAttributeCollection ADAttributes
		{
			get
			{
				return (ADAttributeCollection)(base["ADAttributes"]);
			}
		}
    }

	public sealed class ADAttributeElement : ConfigurationElement
	{
		[ConfigurationProperty("ADAttributeName", IsKey = true, IsRequired = true)]
		public string ADAttributeName
		{
			get
			{
				return (string)(base["ADAttributeName"]);
			}
			set
			{
				base["ADAttributeName"] = value;
			}
		}
	}

	public sealed class ADAttributeCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new ADAttributeElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((ADAttributeElement)(element)).ADAttributeName;
		}

		public override ConfigurationElementCollectionType CollectionType
		{
			get
			{
				// BasicMap means entries appear as plain ADAttribute elements, with no add, remove
				// or clear tags.
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		protected override string ElementName
		{
			get
			{
				return "ADAttribute";
			}
		}

		public ADAttributeElement this[int index]
		{
			get
			{
				return (ADAttributeElement)(BaseGet(index));
			}
			set
			{
				if ((BaseGet(index) != null))
				{
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		public ADAttributeElement this[string ADAttributeGUID]
		{
			get
			{
				return (ADAttributeElement)(BaseGet(ADAttributeGUID));
			}
		}

		public bool ContainsKey(string key)
		{
			var found = false;
			foreach (string strItem in BaseGetAllKeys())
			{
				// The string comparison is ordinal and case-sensitive, so a key that differs only
				// in letter case is not found.
				if ((strItem == key))
				{
					found = true;
					break;
				}
			}
			return found;
		}
	}
}

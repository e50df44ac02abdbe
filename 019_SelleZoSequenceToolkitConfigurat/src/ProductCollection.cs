/*
 * Maps the Product child elements of a configuration section to ProductElement objects, keyed by
 * ProductGUID and readable by position.
 */
using System.Configuration;

namespace SelleZo.Sequence.Toolkit.Configuration
{
	/// <summary>
	/// The products of the licence-request section: plain "Product" elements keyed by ProductGUID.
	/// </summary>
	public sealed class ProductCollection : ConfigurationElementCollection
	{
		/// <summary>
		/// Called by the configuration system for each Product element it reads.
		/// </summary>
		protected override ConfigurationElement CreateNewElement()
		{
			return new ProductElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((ProductElement)(element)).ProductGUID;
		}

		public override ConfigurationElementCollectionType CollectionType
		{
			get
			{
				// BasicMap means the items appear directly as Product elements, with no add,
				// remove or clear tags.
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		protected override string ElementName
		{
			get
			{
				return "Product";
			}
		}

		public ProductElement this[int index]
		{
			get
			{
				return (ProductElement)(BaseGet(index));
			}
		}
	}
}

using System;
using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
	/// <summary>
	/// AddRemoveClearMapAlternate lets config files use add, remove and clear tags, and this
	/// attribute must agree with the CollectionType override below.
	/// </summary>
	[ConfigurationCollection(typeof(FormFieldValidationExtensionConfigurationElement), CollectionType = ConfigurationElementCollectionType.AddRemoveClearMapAlternate)]
	public sealed class FormFieldValidationExtensionConfigurationElementCollection : ConfigurationElementCollection
	{
		static ConfigurationPropertyCollection properties;

		static FormFieldValidationExtensionConfigurationElementCollection()
		{
			properties = new ConfigurationPropertyCollection();
		}


		/// <summary>
		/// Keys are compared by equality, so equal keys name the same entry for lookup
		/// and removal.
		/// </summary>
		public FormFieldValidationExtensionConfigurationElementCollection() : base() { }


		public new FormFieldValidationExtensionConfigurationElement this[int index]
		{
			get
			{
				return (FormFieldValidationExtensionConfigurationElement)BaseGet(index);
			}
			set
			{
				// Removing first makes the indexer replace the entry at that position instead of
				// inserting beside it.
				if (BaseGet(index) != null)
				{
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}


		public override ConfigurationElementCollectionType CollectionType
		{
			get
			{
				return ConfigurationElementCollectionType.AddRemoveClearMapAlternate;
			}
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get
			{
				return properties;
			}
		}

		// IMPORTANT: 
		// By default .NET 2 raises an exception if you try add elements with duplicate keys (case-insensitive).
		// The collection not only doesn't have this restriction, it also relies on it!!!
		// That's why you must override the defaults and throwOnDuplicate.
		protected override bool ThrowOnDuplicate
		{
			get
			{
				return false;
			}
		}

		public void Add(FormFieldValidationExtensionConfigurationElement element)
		{
			// Passing false adds the element at the end rather than honouring a previously removed
			// key.
			BaseAdd(element, false);
		}

		public void Clear()
		{
			BaseClear();
		}

		public int IndexOf(FormFieldValidationExtensionConfigurationElement element)
		{
			return BaseIndexOf(element);
		}

		public void Remove(FormFieldValidationExtensionConfigurationElement element)
		{
			// Removal is by key, so with duplicate keys this may not remove the exact instance
			// passed.
			BaseRemove(element.Key);
		}

		public void RemoveAt(int index)
		{
			BaseRemoveAt(index);
		}

		protected override ConfigurationElement CreateNewElement()
		{
			return new FormFieldValidationExtensionConfigurationElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((FormFieldValidationExtensionConfigurationElement)element).Key;
		}
	}
}

/*
 * Reads a configuration section that describes products, held as one default collection whose
 * entries sit directly inside the section element. Each ProductElement needs both a ProductGUID,
 * which is its key, and a ProductName. Loading the section fails if either attribute is missing.
 */
using System;
using System.Configuration;

namespace SelleZo.Sequence.Toolkit.Configuration
{
    public class LicenseRequestGeneratorConfig : System.Configuration.ConfigurationSection
    {
        [ConfigurationProperty("Products", IsDefaultCollection = true)]
        public ProductCollection Products
        {
            get
            {
                return (ProductCollection)(base["Products"]);
            }
        }
    }

    public sealed class ProductElement : ConfigurationElement
    {
        [ConfigurationProperty("ProductGUID", IsKey = true, IsRequired = true)]
        public System.Guid ProductGUID
        {
            get
            {
                // The stored value is cast straight to Guid, relying on the property's declared
                // type to convert the attribute text.
                return (System.Guid)(base["ProductGUID"]);
            }
            set
            {
                base["ProductGUID"] = value;
            }
        }
        [ConfigurationProperty("ProductName", IsRequired = true)]
        public string ProductName
        {
            get
            {
                return (string)(base["ProductName"]);
            }
            set
            {
                base["ProductName"] = value;
            }
        }
    }

}

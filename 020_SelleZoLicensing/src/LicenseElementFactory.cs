namespace SelleZo.Licensing
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Xml;
    using SelleZo.Licensing.Constraints;

    /// <summary>
    /// Maps the XML names of the license elements to their types, in the license namespace.
    /// </summary>
    internal static class LicenseElementFactory
    {
        internal const string Namespace = "http://schemas.sellezo.com/products/licensing/2007/20";

        private static Hashtable types = CollectionsUtil.CreateCaseInsensitiveHashtable();

        static LicenseElementFactory()
        {
            types.Add("license", typeof(LicenseRootElement));
            types.Add("product", typeof(Product));
            types.Add("components", typeof(ComponentCollection));
            types.Add("signature", typeof(Signature));
            types.Add("constraints", typeof(ConstraintCollection));
            types.Add("or", typeof(OrConstraint));
            types.Add("activation", typeof(ActivationConstraint));
            types.Add("expiration", typeof(ExpirationConstraint));
            types.Add("machine", typeof(MachineConstraint));
            types.Add("namedUsers", typeof(NamedUsersConstraint));
            types.Add("processor", typeof(ProcessorConstraint));
            types.Add("productValues", typeof(ProductValuesConstraint));
            types.Add("runtime", typeof(RuntimeConstraint));
            types.Add("session", typeof(SessionConstraint));
            types.Add("version", typeof(VersionConstraint));
        }

        /// <summary>
        /// Returns the XML name of a well-known element type, or null for any other type.
        /// </summary>
        internal static XmlQualifiedName GetWellKnownLicenseElementTypesXmlQualifiedName(Type type)
        {
            foreach (DictionaryEntry entry in types)
            {
                if ((Type)entry.Value == type)
                    return new XmlQualifiedName((string)entry.Key, Namespace);
            }
            return null;
        }

        /// <summary>
        /// Creates the element named by the node's local name for the license, or returns null
        /// when the name is not a well-known element.
        /// </summary>
        internal static ILicenseElement Create(License license, XmlNode node)
        {
            Type type = types[node.LocalName] as Type;
            if (type == null)
                return null;

            return (ILicenseElement)Activator.CreateInstance(type, new object[] { license });
        }
    }
}
